using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the engine as the start does: the main scene from MainScene, loaded and stepped,
// with a fresh persistentDataPath; the log is kept in `log`.
public abstract class EngineTest : System.IDisposable
{
    protected readonly string dataPath = Directory.CreateTempSubdirectory("aiqsgeng").FullName;
    protected readonly List<string> log = new List<string>();
    protected MainScene scene;

    protected EngineTest() { Start(); }

    protected AIQSGEng engine => scene.engine;

    // Builds and loads a new main scene over the same data folder.
    protected void Start()
    {
        Scene.Clear();
        log.Clear();
        Application.persistentDataPath = dataPath;
        Application.logMessageReceived += (condition, stackTrace, type) => log.Add(condition);
        scene = new MainScene();
        scene.Load();
        Step(0.1f);
    }

    protected static void Step(float seconds)
    {
        for (int i = 0; i < Mathf.FloorToInt(seconds / 0.05f + 0.5f); i++) { Scene.Step(0.05f); }
    }

    // An editor-made event prefab: the commands packed with BinaryFormatter into bin.
    protected static GameObject EventPrefab(bool initRun, params (AIQSGEng_Event.Command command, object args)[] commands)
    {
        GameObject obj = new GameObject("event");
        AIQSGEng_Event e = obj.AddComponent<AIQSGEng_Event>();
        e.initRun = initRun;
        e.gameObjects = new List<GameObject>();
        e.res_snd = new List<AudioClip>();
        List<AIQSGEng_Event.CommandAndArgs> list = new List<AIQSGEng_Event.CommandAndArgs>();
        foreach ((AIQSGEng_Event.Command command, object args) in commands) { list.Add(new AIQSGEng_Event.CommandAndArgs(command, args)); }
        e.bin = Pack(list);
        return obj;
    }

    protected static byte[] Pack(object graph)
    {
        MemoryStream stream = new MemoryStream();
        new BinaryFormatter().Serialize(stream, graph);
        return stream.ToArray();
    }

    public void Dispose()
    {
        Scene.Clear();
        Directory.Delete(dataPath, true);
    }
}
