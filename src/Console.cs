/*
 * Debug console that splits a typed line into words and dispatches on the first word. The commands
 * change rooms, grant items, set or list flags and global flags, or force-load a save slot.
 * Listings go to Debug.Log, and clr empties the text and asks MenuMgr to clear its debug output.
 */
using UnityEngine;
using UnityEngine.UI;

public class Console : MonoBehaviour
{
    public AIQSGEng main;
    public Text txt;
    
    public void InputEnd(string value)
    {
        // RemoveEmptyEntries makes repeated spaces harmless, e.g. 'rc   3' still gives ['rc',
        // '3']; blank input does nothing.
        string[] words = value.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) { return; }

        switch (words[0])
        {
            case "help":
                Debug.Log("clr：清除输出窗口。\n" +
                    "rc a：切换到房间a。\n" +
                    "ig a：取得物品a。\n" +
                    "il：列出所有物品。\n" +
                    "fs a b：设置第a个flag成b。\n" +
                    "fl：查看所有flag。\n" +
                    "gfs a b：设置第a个globalFlag成b。\n" +
                    "gfl：查看所有globalFlag。\n" +
                    "sfr：强制读取选中存档。");
                break;
            case "clr":
                txt.text = string.Empty;
                main.MenuMgr.ClearDebug();
                break;
            // Arguments are read with int.Parse and byte.Parse; a missing word or a non-number
            // throws, and nothing here catches it.
            case "rc":
                main.RoomMgr.RoomChange(new AIQSGEng_Event.Args_RoomChange() { 
                    id = int.Parse(words[1]), method = AIQSGEng_Event.Method.None });
                break;
            case "ig":
                main.SaveMgr.ItemAdd(new AIQSGEng_Event.Args_Id() {
                    id = int.Parse(words[1])
                });
                break;
            case "il":
                string str_il = string.Empty;
                for (int i = 0; i < main.MenuMgr.itemInfos.Length; i++)
                {
                    // Names are listed in the locale at index 0.
                    str_il += i.ToString() + "：" + main.MenuMgr.itemInfos[i].name[0] + "\n";
                }
                Debug.Log(str_il);
                break;
            case "fs":
                // byte.Parse accepts only 0 to 255 and throws OverflowException outside that
                // range.
                main.SaveMgr.FlagSet(new AIQSGEng_Event.Args_IdAndValue() {
                    id = int.Parse(words[1]),
                    value = byte.Parse(words[2])
                });
                break;
            case "fl":
                string str_fl = string.Empty;
                for (int i = 0; i < main.SaveMgr.saveData.flags.Length; i++)
                {
                    str_fl += i.ToString() + "：" + main.SaveMgr.saveData.flags[i].ToString() + "\n";
                }
                Debug.Log(str_fl);
                break;
            case "gfs":
                main.MenuMgr.GlobalFlagSet(new AIQSGEng_Event.Args_IdAndValue() {
                    id = int.Parse(words[1]),
                    value = byte.Parse(words[2])
                });
                break;
            case "gfl":
                string str_gfl = string.Empty;
                for (int i = 0; i < main.MenuMgr.globalSaveData.globalFlags.Length; i++)
                {
                    str_gfl += i.ToString() + "：" + main.MenuMgr.globalSaveData.globalFlags[i].ToString() + "\n";
                }
                Debug.Log(str_gfl);
                break;
            case "sfr":
                // Any index other than -1 makes Load skip the instance name and version check.
                main.SaveMgr.Load(int.Parse(words[1]));
                break;
            default:
                Debug.Log("未知的指令：" + words[0]);
                break;
        }
    }
}
