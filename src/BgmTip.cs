/*
 * Music tip: Set fills the cover sprite, title and artist texts, and the object destroys itself
 * when its animator's Ani_End state exits.
 */
using UnityEngine;
using UnityEngine.UI;

public class BgmTip : MonoBehaviour
{
    public Animator ani;
    public Image img;
    public Text txt_name;
    public Text txt_artist;

    public void Set(Sprite res, string str_name, string str_artist)
    {
        img.sprite = res;
        txt_name.text = str_name;
        txt_artist.text = str_artist;
    }

    public void HideEnd()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        ani.GetBehaviour<Ani_End>().OnAniEnd = HideEnd;
    }
}
