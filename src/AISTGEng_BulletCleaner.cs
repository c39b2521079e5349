/*
 * Acts as the play-field bounds and the bullet eraser. Bullets and items leaving its trigger are
 * destroyed, and for triggerClearTime seconds after TriggerClear every enemy bullet inside it is
 * retired through Exit. The public bulletClear flag lets the round and destructible objects see
 * whether a clear is running.
 */
using UnityEngine;
public class AISTGEng_BulletCleaner : MonoBehaviour
{
    public bool bulletClear;
    public float triggerClearTime;

    private bool is_triggerClear;
    private float time;

    public void TriggerClear()
    {
        bulletClear = true;
        is_triggerClear = true;
        time = 0;
    }

    private void Awake()
    {
        is_triggerClear = false;
        time = 0;
    }

    private void Update()
    {
        if (is_triggerClear) {
            time += Time.deltaTime;
            // The clear lasts triggerClearTime seconds from the last TriggerClear.
            if (time >= triggerClearTime) {
                time = 0;
                is_triggerClear = false;
                bulletClear = false;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "bullet_player" || collision.tag == "bullet_enemy" || collision.tag == "item")
            Destroy(collision.gameObject);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (bulletClear && collision.tag == "bullet_enemy") {
            collision.GetComponent<AISTGEng_Bullet>().Exit();
        }
    }

    private void OnDestroy()
    {
        // Objects whose OnDestroy runs after this one see a clear in progress and skip their death
        // prefab.
        bulletClear = true;
    }
}
