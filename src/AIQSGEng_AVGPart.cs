/*
 * Holds one visual-novel script segment and runs it one command at a time. On Awake it
 * deserializes a command list from bin and replaces resource indices in the arguments with the
 * sprites, objects and clips they point to. On Start it loads the text lines for the current
 * locale and asks the manager to begin. RunNext then passes each command to the manager's
 * AVGPartCommands table, and every Text command also takes the next text line and vocal clip. Two
 * cursors, commandCount and resCount, are the shared state, and commandAndArgs exists only after
 * Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

[PreferBinarySerialization]
public class AIQSGEng_AVGPart : MonoBehaviour {
    /// <summary>
    /// The numeric value of each member is its index into main.AVGPartCommands, so reordering or
    /// inserting members changes which handler runs.
    /// </summary>
    public enum Command {
        Text,
        BackGround,
        Front,
        CustomGameObjectLoad,
        CustomGameObjectUnload,
        Bgm,
        Se,
        FullBlack,
    }
    public AIQSGEng_AVGMgr main;
    public bool fullBlack;
    public TextAsset[] res;
    public string resBuffer;
    public AudioClip res_vocalBuffer;
    public List<GameObject> gameObjects;
    public List<Sprite> res_img;
    public List<AudioClip> res_snd;
    public List<AudioClip> res_vocal;
    public byte[] bin;
    /// <summary>
    /// Unity does not serialize this list; Awake rebuilds it from bin.
    /// </summary>
    [NonSerialized]
    public List<CommandAndArgs> commandAndArgs;
    /// <summary>
    /// Holds one line for each Text command, in the order the Text commands appear.
    /// </summary>
    string[] str_res;
    int commandCount;
    /// <summary>
    /// resCount points at the next unused line in str_res, and the same index selects the clip in
    /// res_vocal.
    /// </summary>
    int resCount;

    /// <summary>
    /// 运行下一段AVG脚本（实际上是一个指令）。
    /// </summary>
    /// <returns></returns>
    public bool RunNext() {
        // Becomes true on a Text command, so the caller can wait for the player, or at the end of
        // the script.
        bool stop = false;
        if (commandCount < commandAndArgs.Count) {
            if (commandAndArgs[commandCount].command == Command.Text) {
                // Text commands take their line from the sequential cursor, not from their args,
                // so res_vocal needs at least as many entries as there are Text commands.
                resBuffer = str_res[resCount];
                res_vocalBuffer = res_vocal[resCount];
                resCount++;
                stop = true;
            }
            // The handler runs after resBuffer is filled, so a Text handler can read the current
            // line.
            main.AVGPartCommands[(int)commandAndArgs[commandCount].command](commandAndArgs[commandCount].args);
        } else {
            // Past the last command the segment unloads. commandCount still increments below, so
            // after the end it is Count + 1.
            main.AVGUnload();
            stop = true;
        }
        commandCount ++;
        return stop;
    }

    /// <summary>
    /// 持续运行脚本，直到脚本运行完或段落被停止。
    /// </summary>
    /// <returns></returns>
    public bool RunUntilStop() {
        // With 3 commands and no Text, indices 0 to 2 return false, then index 3 unloads and
        // returns true with commandCount 4 > 3, giving true. If a Text command stops at index 1,
        // commandCount is 2 and the result is false.
        while (!RunNext()) { }
        return commandCount > commandAndArgs.Count;
    }

    void Awake() {
        commandCount = 0;
        resCount = 0;
        MemoryStream stream = new MemoryStream(bin);
        BinaryFormatter formatter = new BinaryFormatter();
        // bin must hold a BinaryFormatter-serialized List<CommandAndArgs>. bin is cleared
        // afterwards, so the list cannot be rebuilt a second time.
        commandAndArgs = (List<CommandAndArgs>)formatter.Deserialize(stream);
        stream.Dispose();
        stream.Close();
        bin = null;
        // Converts index-based args once, so handlers receive ArgsEx_* structs. BackGround and
        // Front map -1 to a null sprite, while CustomGameObjectLoad and Se index their lists
        // directly. Other commands keep their deserialized args.
        for (int a = 0; a < commandAndArgs.Count; a++) {
            switch (commandAndArgs[a].command) {
                case Command.BackGround:
                    commandAndArgs[a].args = new ArgsEx_Res_Img() {
                        res = ((Args_Id)commandAndArgs[a].args).id == -1 ? null : res_img[((Args_Id)commandAndArgs[a].args).id]
                    };
                    break;
                case Command.Front:
                    commandAndArgs[a].args = new ArgsEx_IdAndImg() {
                        id = ((Args_IdAndImg)commandAndArgs[a].args).id,
                        res = ((Args_IdAndImg)commandAndArgs[a].args).res == -1 ? null : res_img[((Args_IdAndImg)commandAndArgs[a].args).res]
                    };
                    break;
                case Command.CustomGameObjectLoad:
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
    }

    void Start() {
        // The locale picks the TextAsset. Lines are split on CRLF only, so a file with LF line
        // endings becomes a single entry.
        str_res = res[main.main.MenuMgr.globalSaveData.localeId].text.Split(new string[] { "\r\n" }, StringSplitOptions.None);
        for (int a = 0; a < str_res.Length; a++) {
            // Turns each literal backslash-n sequence into a real line break.
            str_res[a] = str_res[a].Replace(@"\n", "\n");
        }
        // Called last because the run reads str_res.
        main.AVGPartRun();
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
    public struct Args_Text {
        public byte id;
    }
    [Serializable]
    public struct Args_Id {
        public int id;
    }
    [Serializable]
    public struct Args_IdAndImg {
        public byte id;
        public int res;
    }
    [Serializable]
    public struct ArgsEx_Res_Img {
        public Sprite res;
    }
    [Serializable]
    public struct ArgsEx_IdAndImg {
        public byte id;
        public Sprite res;
    }
    [Serializable]
    public struct ArgsEx_GameObject {
        public GameObject gameObject;
    }
    [Serializable]
    public struct ArgsEx_Res_Snd {
        public AudioClip res;
    }
}
