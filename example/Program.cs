// The start: does the Unity player's part for the engine. It builds and loads the main scene, steps
// frames, hands each line of standard input to the debug console as its input field's end-edit, and
// steps on until the animations of a second have ended. It stops at the end of input or on Quit.
using System.IO;
using UnityEngine;

string dataPath = Path.GetFullPath(args.Length > 0 ? args[0] : "persistent");
Directory.CreateDirectory(dataPath);
Application.persistentDataPath = dataPath;

MainScene scene = new MainScene();
scene.Load();
Frames();
string line;
while (!Application.quitRequested && (line = System.Console.ReadLine()) != null)
{
    // Sent as Unity's input field sends its end-edit: what the command throws is logged.
    scene.console.gameObject.SendMessage("InputEnd", line);
    Frames();
}

static void Frames()
{
    for (int i = 0; i < 30 && !Application.quitRequested; i++) { Scene.Step(0.05f); }
}
