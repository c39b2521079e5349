/*
 * Fills a yes/no dialog: passes both callbacks to the base Set, shows the message, and shows the
 * no option only when hasNo is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dlg_User_YesNo : Dlg_User {
    public Text txt;
    public GameObject handle_no;

    public void Set(string str, BtnCallback yes = null, bool hasNo = false, BtnCallback no = null) {
        Set(yes, no);
        txt.text = str;
        handle_no.SetActive(hasNo);
    }
}
