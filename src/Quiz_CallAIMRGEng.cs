using UnityEngine;

/// <summary>
/// Launcher for the AIMRGEng minigame; it always starts it with a high score of 0.
/// </summary>
public class Quiz_CallAIMRGEng : MonoBehaviour
{
    public GameObject prefab_AIMRGEng;

    GameObject handle_instance;

    public void Play()
    {
        handle_instance = Instantiate(prefab_AIMRGEng);
        handle_instance.GetComponent<AIMRGEng>().main = this;
        handle_instance.GetComponent<AIMRGEng>().highScore = 0;
    }

    /// <summary>
    /// Intentionally left empty; scores from this minigame are not stored.
    /// </summary>
    public void RecordHighScore(uint score)
    {

    }
}
