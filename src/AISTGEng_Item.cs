/*
 * A pickup that falls at gravitySpeed while a random initial push along randSpeed decays by
 * speedDec per second. Once the player's autoGetItem is set, the push stops for good and the item
 * closes autoGetItemSpeed times deltaTime of its gap to the player each frame, e.g. 10% per frame
 * at speed 5 and 0.02 s.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_Item : MonoBehaviour
{
    public AISTGEng main;
    public Vector2 randSpeed;
    public float speedDec;
    public float gravitySpeed;
    public float autoGetItemSpeed;
    public bool autoGetItem;
    public uint score;
    public bool is_life;

    private Vector2 cSpeed;
    private bool is_init;

    public void Set(AISTGEng main)
    {
        this.main = main;
    }

    private void Awake()
    {
        cSpeed = randSpeed * Random.Range(-1f, 1f);
        is_init = true;
        autoGetItem = false;
    }

    private void Update()
    {
        transform.localPosition -= new Vector3(0, gravitySpeed * Time.deltaTime);
        if (is_init) {
            cSpeed -= cSpeed.normalized * speedDec * Time.deltaTime;
            transform.localPosition += (Vector3)cSpeed * Time.deltaTime;
        }
        if (main.player != null)
            if (main.player.autoGetItem) {
                is_init = false;
                autoGetItem = true;
            }
        if (autoGetItem && main.handle_player != null) {
            transform.position += (main.handle_player.transform.position - transform.position) * autoGetItemSpeed * Time.deltaTime;
        }
    }
}
