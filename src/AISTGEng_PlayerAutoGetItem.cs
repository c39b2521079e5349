/*
 * Sets autoGetItem on each item-tagged collider that stays inside this trigger.
 */
using UnityEngine;

public class AISTGEng_PlayerAutoGetItem : MonoBehaviour
{
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "item")
        {
            collision.GetComponent<AISTGEng_Item>().autoGetItem = true;
        }
    }
}
