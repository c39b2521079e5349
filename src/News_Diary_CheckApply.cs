using UnityEngine;
using UnityEngine.UI;

public class News_Diary_CheckApply : MonoBehaviour
{
    public GameObject handle_apply;
    public GameObject handle_refuse;
    public Text txt;
    public int flagId;
    public float timeDelay;

    public void Refresh()
    {
        // Counts elapsed periods of timeDelay minutes minus those already used in the flag. For
        // example, 130 minutes with timeDelay 60 and a flag of 1 gives 2 - 1 = 1.
        int d = Mathf.FloorToInt((float)AIQSGEng.globalRoom.main.main.SaveMgr.saveData.time.TotalMinutes / timeDelay) - AIQSGEng.globalRoom.main.main.SaveMgr.saveData.flags[flagId];

        txt.text = d.ToString();
        // The handles are only switched on, so the one shown first stays active if a later call
        // gives the other result.
        if( d > 0)
            handle_apply.SetActive(true);
        else
            handle_refuse.SetActive(true);
    }

    void Start()
    {
        Refresh();
    }
}
