using UnityEngine;

/// <summary>
/// Launcher for the AIMRGEng minigame; it starts it with the best score recorded so far.
/// </summary>
public class Quiz_CallAIMRGEng : MonoBehaviour
{
    public GameObject prefab_AIMRGEng;

    GameObject handle_instance;

    uint highScore;

    public void Play()
    {
        handle_instance = Instantiate(prefab_AIMRGEng);
        handle_instance.GetComponent<AIMRGEng>().main = this;
        handle_instance.GetComponent<AIMRGEng>().highScore = highScore;
    }

    /// <summary>
    /// Keeps the new record for the next Play; the caller decides that it is one.
    /// </summary>
    public void RecordHighScore(uint score)
    {
        highScore = score;
    }
}
