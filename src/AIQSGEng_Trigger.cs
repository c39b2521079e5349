/*
 * Shows or hides handle depending on a condition read from save data: a per-save flag, a global
 * flag, the locale, or whether an item is held. Start subscribes to the room manager's
 * OnTriggerUpdate event and evaluates once right away, so handle is correct from the first frame
 * and again each time the event fires. OnDestroy removes the subscription. Awake falls back to the
 * global room when no room is assigned, which has to happen before Start reads main.
 */
using UnityEngine;

public class AIQSGEng_Trigger : MonoBehaviour {
    public enum Type {
        FlagValueIs,
        FlagValueIsNot,
        FlagValueMoreThan,
        FlagValeLessThan,
        GlobalFlagValueIs,
        GlobalFlagValueIsNot,
        GlobalFlagValueMoreThan,
        GlobalFlagValueLessThan,
        LocaleValueIs,
        hasItem,
        hasNoItem,
    }
    [Tooltip("如果没有房间脚本，运行时会自动绑定到globalRoom，从而保证运行。")]
    public AIQSGEng_Room main;
    [Tooltip("载入该插件时，使用什么方法进行判断。")]
    public Type type;
    /// <summary>
    /// Indexes flags or globalFlags, or names the item for hasItem and hasNoItem.
    /// </summary>
    [Tooltip("判断flag中的哪一个id。（判断语言时无视）")]
    public int id;
    [Tooltip("判断的参数。（判断道具时无视）")]
    public byte value;
    [Tooltip("判断为真时，所激活的对象。")]
    public GameObject handle;

    void OnTriggerUpdate() {
        // While the room disables triggers, handle keeps its last state instead of being hidden.
        if (main.triggerDisabled) { return; }
        // Each case activates handle when its comparison holds and deactivates it otherwise. With
        // flags[id] = 3 and value = 2, FlagValueMoreThan shows handle and FlagValeLessThan hides
        // it.
        switch (type) {
            case Type.FlagValueIs:
                if (main.main.main.SaveMgr.saveData.flags[id] == value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.FlagValueIsNot:
                if (main.main.main.SaveMgr.saveData.flags[id] != value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.FlagValueMoreThan:
                if (main.main.main.SaveMgr.saveData.flags[id] > value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.FlagValeLessThan:
                if (main.main.main.SaveMgr.saveData.flags[id] < value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.GlobalFlagValueIs:
                if (main.main.main.MenuMgr.globalSaveData.globalFlags[id] == value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.GlobalFlagValueIsNot:
                if (main.main.main.MenuMgr.globalSaveData.globalFlags[id] != value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.GlobalFlagValueMoreThan:
                if (main.main.main.MenuMgr.globalSaveData.globalFlags[id] > value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.GlobalFlagValueLessThan:
                if (main.main.main.MenuMgr.globalSaveData.globalFlags[id] < value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.LocaleValueIs:
                // Compares only localeId with value; id is ignored.
                if (main.main.main.MenuMgr.globalSaveData.localeId == value) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.hasItem:
                // Checks possession of item id; value is ignored.
                if (main.main.main.MenuMgr.ItemHave(id)) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
            case Type.hasNoItem:
                if (!main.main.main.MenuMgr.ItemHave(id)) {
                    handle.SetActive(true);
                } else {
                    handle.SetActive(false);
                }
                break;
        }
    }
    void Awake() {
        if (main == null) {
            main = AIQSGEng.globalRoom;
        }
    }
    void Start() {
        // Subscribes before the first evaluation, so no later change is missed.
        main.main.main.RoomMgr.OnTriggerUpdate += OnTriggerUpdate;
        OnTriggerUpdate();
    }
    void OnDestroy() {
        // Without this unsubscribe, the event would keep calling into a destroyed component.
        main.main.main.RoomMgr.OnTriggerUpdate -= OnTriggerUpdate;
    }
}
