/*
 * One save slot entry: Set fills the name, date and thumbnail and records index, SetSelect toggles
 * the marker, and Click reports index to the save manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class Save : MonoBehaviour { 
    public AIQSGEng_SaveMgr main;
    public Image img;
    public Text txt_name;
    public Text txt_date;
    public GameObject handle_select;
    public int index;

    public void Set(AIQSGEng_SaveMgr main, int index, string name, string date, Sprite res) {
        this.main = main;
        this.index = index;
        txt_name.text = name;
        txt_date.text = date;
        img.sprite = res;
    }

    public void SetSelect(bool select) {
        handle_select.SetActive(select);
    }

    public void Click() {
        main.Click(index);
    }
}
