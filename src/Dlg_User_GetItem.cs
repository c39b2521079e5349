/*
 * Get-item dialog that clears both callbacks, then shows the given sprite and caption.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dlg_User_GetItem : Dlg_User
{
    public Image img;
    public Text txt;

    public void Set(Sprite res, string str)
    {
        base.Set();

        img.sprite = res;
        txt.text = str;
    }
}
