/*
 * One gallery entry. Set stores the menu manager and id, then fills the image and labels from the
 * source chosen by type. Click sends the id back to the manager's matching gallery handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalleryElement : MonoBehaviour {
    public enum Type {
        Bgm,
        Image,
        Video,
    }
    public AIQSGEng_MenuMgr main;
    public Image img;
    public Text txt_name;
    public Text txt_artist;
    public Type type;
    [HideInInspector]
    public int id;

    /// <summary>
    /// id must be a valid index into the source that type selects.
    /// </summary>
    public void Set(AIQSGEng_MenuMgr main, int id) {
        this.main = main;
        this.id = id;
        // Bgm reads name and artist from the room manager's bgmInfo, Image sets only the sprite,
        // and Video uses the name for the current locale. Labels that are not set keep their
        // existing text.
        switch (type) {
            case Type.Bgm:
                img.sprite = main.main.RoomMgr.bgmInfo[this.id].res_img;
                txt_name.text = main.main.RoomMgr.bgmInfo[this.id].name;
                txt_artist.text = main.main.RoomMgr.bgmInfo[this.id].artist;
                break;
            case Type.Image:
                img.sprite = main.res_gallery_images[this.id];
                break;
            case Type.Video:
                img.sprite = main.gallery_videoInfo[this.id].res_img;
                txt_name.text = main.gallery_videoInfo[this.id].str_name[main.globalSaveData.localeId];
                break;
        }
    }

    public void Click() {
        switch (type) {
            case Type.Bgm:
                main.Gallery_BgmClick(id);
                break;
            case Type.Image:
                main.Gallery_ImageClick(id);
                break;
            case Type.Video:
                main.Gallery_VideoClick(id);
                break;
        }
    }
}
