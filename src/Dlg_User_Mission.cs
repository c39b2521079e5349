/*
 * Sets up a mission dialog: base Set with no callbacks, the message text, and then either the
 * mission-end or the mission-start handle is activated.
 */
using UnityEngine;
using UnityEngine.UI;

public class Dlg_User_Mission : Dlg_User {
    public Text txt;
    public GameObject handle_missionStart;
    public GameObject handle_missionEnd;

    public void Set(string str, bool is_missionEnd) {
        Set(null, null);
        txt.text = str;
        // Only one handle is turned on; neither is turned off here.
        if (is_missionEnd) {
            handle_missionEnd.SetActive(true);
        } else {
            handle_missionStart.SetActive(true);
        }
    }
}
