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
        int periods = Mathf.FloorToInt((float)AIQSGEng.globalRoom.main.main.SaveMgr.saveData.time.TotalMinutes / timeDelay) - AIQSGEng.globalRoom.main.main.SaveMgr.saveData.flags[flagId];

        txt.text = periods.ToString();
        // Both handles follow the result, so a later call can switch from one to the other.
        handle_apply.SetActive(periods > 0);
        handle_refuse.SetActive(periods <= 0);
    }

    void Start()
    {
        Refresh();
    }
}
