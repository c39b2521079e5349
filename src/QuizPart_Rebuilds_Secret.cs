/*
 * Runs triggerEvent once, the first time a player-tagged collider stays in this trigger. After
 * that, is_trigger blocks any further runs.
 */
using UnityEngine;

public class QuizPart_Rebuilds_Secret : MonoBehaviour
{
    public AIQSGEng_Event triggerEvent;

    bool is_trigger;

    public void OnTriggerStay2D(Collider2D collision)
    {
        if (!is_trigger && collision.tag == "player")
        {
            is_trigger = true;
            triggerEvent.Run();
        }
    }

    private void Awake()
    {
        is_trigger = false;
    }
}
