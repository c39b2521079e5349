/*
 * A puzzle with three sliders, each of which must land on its correctPos. The image's alpha shows
 * how far off each slider is, and CorrectCheck runs triggerEvent once when all three match. A
 * fourth slider only switches which handle_4ths object is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quiz_Mirrowed_Dimension : MonoBehaviour
{
    public GameObject[] handle_4ths;
    public Slider[] sliders;
    public Image[] imgs;
    public int[] correctPos;
    public AIQSGEng_Event triggerEvent;
    int prev4ths;

    [HideInInspector]
    public bool is_correct;

    public void Slide()
    {
        for (int i = 0; i < 3; i++)
        {
            // The slider value is truncated to an int. A slider at 3 with a target of 1 gives
            // alpha 1, one step off gives 0.5, and a match gives 0.
            imgs[i].color = new Color(1, 1, 1, Mathf.Abs((int)(sliders[i].value) - correctPos[i]) / 2.0f);
        }

        CorrectCheck();
    }

    public void Slide4th(float value)
    {
        // prev4ths starts at 2, so handle_4ths needs at least three entries.
        handle_4ths[prev4ths].SetActive(false);
        prev4ths = (int)value;
        handle_4ths[prev4ths].SetActive(true);
    }

    public void CorrectCheck()
    {
        int correctCount = 0;

        for (int i = 0; i < 3; i++)
        {
            if ((int)(sliders[i].value) == correctPos[i])
                correctCount++;
        }

        // is_correct keeps triggerEvent from running again while the sliders stay correct.
        if (correctCount == 3 && !is_correct)
        {
            triggerEvent.Run();
            is_correct = true;
        }
    }

    void Awake()
    {
        prev4ths = 2;
    }

    private void Start()
    {
        Slide();
    }
}
