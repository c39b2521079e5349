/*
 * One entry in the menu's item, document, image or mission lists. Set fills the picture and label
 * from the menu manager's data for id and keeps index, the entry's position, for Click. Click
 * reports index to the manager's handler for this type, and SetSelect toggles the selection
 * marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class Item : MonoBehaviour {
    public enum Type {
        Item,
        Document,
        Image,
        Mission,
    }
    public AIQSGEng_MenuMgr main;
    public Image img;
    public Text txt;
    public GameObject handle_select;
    public Type type;
    [HideInInspector]
    public int index;

    /// <summary>
    /// id selects which data to show, while index is what Click reports; the two can differ.
    /// </summary>
    public void Set(AIQSGEng_MenuMgr main, int index, int id) {
        this.main = main;
        this.index = index;
        switch (type) {
            case Type.Item:
                img.sprite = main.itemInfos[id].res;
                txt.text = main.itemInfos[id].name[main.globalSaveData.localeId];
                break;
            case Type.Document:
                img.sprite = main.res_documentImage;
                // Document and mission labels are cut to their first 10 characters, so a
                // 14-character title shows 10 and shorter ones show whole. Every document uses the
                // same picture.
                txt.text = main.str_documentInfos[id].Length > 10 ? main.str_documentInfos[id].Substring(0, 10) : main.str_documentInfos[id];
                break;
            case Type.Image:
                img.sprite = main.res_imageInfos[id];
                break;
            // Missions set only the label and leave the image as it is.
            case Type.Mission:
                txt.text = main.str_missionInfos[id].Length > 10 ? main.str_missionInfos[id].Substring(0, 10) : main.str_missionInfos[id];
                break;
        }
    }

    public void SetSelect(bool select) {
        handle_select.SetActive(select);
    }

    public void Click() {
        switch (type) {
            case Type.Item:
                main.ItemClick(index);
                break;
            case Type.Document:
                main.DocumentClick(index);
                break;
            case Type.Image:
                main.ImageClick(index);
                break;
            case Type.Mission:
                main.MissionClick(index);
                break;
        }
    }
}
