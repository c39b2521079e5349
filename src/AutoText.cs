/*
 * TxtChange overwrites the input field's text with str_target.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoText : MonoBehaviour
{
    public InputField txt;
    public string str_target;

    public void TxtChange()
    {
        txt.text = str_target;
    }
}
