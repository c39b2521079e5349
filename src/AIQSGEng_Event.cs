/*
 * Holds a room's list of event commands, deserialized from bin on Awake. Awake also turns the
 * AVGLoad, QuizLoad and Se arguments from list indices into GameObject and AudioClip references.
 * Run passes every command, in stored order and in a single pass, to the room manager's
 * EventCommands table, indexed by the command's enum value. When initRun is set, Start runs the
 * list once, provided the object itself is active.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[PreferBinarySerialization]
public class AIQSGEng_Event : MonoBehaviour {
    /// <summary>
    /// The numeric value of each member is its index into RoomMgr.EventCommands, so the order must
    /// match that table.
    /// </summary>
    public enum Command {
        RoomChange,
        FlagSet,
        FlagChange,
        GlobalFlagSet,
        GlobalFlagChange,
        ItemAdd,
        ItemDelete,
        DocumentAdd,
        DocumentDelete,
        ImageAdd,
        ImageDelete,
        PartyAdd,
        PartyDelete,
        MissionStart,
        MissionEnd,
        Bgm,
        Se,
        AVGLoad,
        QuizLoad,
        SaveSlotsShow,
        GalleryShow,
        MemoryClean,
        Exit,
        FlagResetAll,
    }
    public enum Method {
        None,
        Left,
        Right,
        Up,
        Down,
        Fade,
    }
    public AIQSGEng_Room main;
    public bool initRun;
    public List<GameObject> gameObjects;
    public List<AudioClip> res_snd;
    public byte[] bin;
    [NonSerialized]
    public List<CommandAndArgs> commandAndArgs;

    public void Run() {
        for (int a = 0; a < commandAndArgs.Count; a++) {
            main.main.main.RoomMgr.EventCommands[(int)commandAndArgs[a].command](commandAndArgs[a].args);
        }
    }

    void Awake() {
        MemoryStream stream = new MemoryStream(bin);
        BinaryFormatter formatter = new BinaryFormatter();
        // Same format as in AIQSGEng_AVGPart; bin is cleared afterwards.
        commandAndArgs = (List<CommandAndArgs>)formatter.Deserialize(stream);
        stream.Dispose();
        stream.Close();
        bin = null;
        // Only these three commands get their args converted; every other command keeps its
        // deserialized args.
        for (int a = 0; a < commandAndArgs.Count; a++) {
            switch (commandAndArgs[a].command) {
                case Command.AVGLoad:
                case Command.QuizLoad:
                    commandAndArgs[a].args = new ArgsEx_GameObject() {
                        gameObject = gameObjects[((Args_Id)commandAndArgs[a].args).id]
                    };
                    break;
                case Command.Se:
                    commandAndArgs[a].args = new ArgsEx_Res_Snd() {
                        res = res_snd[((Args_Id)commandAndArgs[a].args).id]
                    };
                    break;
            }
        }
        // Run reaches the room manager through main, so main must be set before Run. The global
        // room is used when none was assigned.
        if (main == null) {
            main = AIQSGEng.globalRoom;
        }
    }

    void Start() {
        // activeSelf checks only this object's own flag, not its parents'.
        if (initRun && gameObject.activeSelf) {
            Run();
        }
    }

    [Serializable]
    public class CommandAndArgs {
        public Command command;
        public object args;

        public CommandAndArgs(Command command, object args) {
            this.command = command;
            this.args = args;
        }
    }
    [Serializable]
    public struct Args_Id {
        public int id;
    }
    [Serializable]
    public struct Args_IdAndValue {
        public int id;
        public byte value;
    }
    [Serializable]
    public struct Args_RoomChange {
        public int id;
        public Method method;
    }
    [Serializable]
    public struct Args_Save {
        public bool load;
        public bool save;
        public bool delete;
    }
    /// <summary>
    /// Built at runtime only, so it is not marked serializable.
    /// </summary>
    public struct ArgsEx_GameObject {
        public GameObject gameObject;
    }
    public struct ArgsEx_Res_Snd {
        public AudioClip res;
    }
}
