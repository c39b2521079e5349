/*
 * Dialog base class: Set stores optional yes and no callbacks, and each click runs its callback if
 * set, then triggers the hide animation. When the Ani_End state exits, the dialog destroys itself.
 */
using UnityEngine;

public class Dlg_User : MonoBehaviour
{
    public Animator ani;

    public BtnCallback OnYes;
    public BtnCallback OnNo;

    public delegate void BtnCallback();

    public void Set(BtnCallback yes = null, BtnCallback no = null)
    {
        OnYes = yes;
        OnNo = no;
    }

    public void ClickYes()
    {
        if (OnYes != null) { OnYes(); }
        ani.SetTrigger("hide");
    }

    public void ClickNo()
    {
        if (OnNo != null) { OnNo(); }
        ani.SetTrigger("hide");
    }

    public void DlgDestroy()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        ani.GetBehaviour<Ani_End>().OnAniEnd = DlgDestroy;
    }
}
