/*
 * Holds a boss part's name label and can destroy its own object.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_PartNameTip : MonoBehaviour
{
    public Text txt;

    public void SelfDestroy()
    {
        Destroy(gameObject);
    }
}
