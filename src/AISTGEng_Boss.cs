/*
 * Steps a boss through its parts in order. After a partLoadTime delay it instantiates the next
 * part prefab, and when a part calls Defeat the bonus is scored and the next delay starts. Once
 * the index passes the last part, BossDefeat is called on the round. Player bullets touching the
 * boss are retired and, while a part is live, damage it and score scorePerShoot.
 */
using UnityEngine;
public class AISTGEng_Boss : MonoBehaviour
{
    public AISTGEng main;
    public Animator ani;
    public SpriteMask imgMask_hp;
    public GameObject[] prefab_bossParts;
    public GameObject prefab_partNameTip;
    public GameObject prefab_item_point;
    public GameObject prefab_item_life;
    public uint scorePerShoot;
    public float partLoadTime;
    public bool enableHitPlayer;
    public AIQSGEng_Event triggerEvent_start;
    public AIQSGEng_Event triggerEvent_fail;

    private AISTGEng_BossPart cBossPart;
    private int cPartIndex;
    private float time;
    private bool is_partLoad;

    public void Set(AISTGEng main)
    {
        this.main = main;
    }

    /// <summary>
    /// Nothing loads until this call, because Awake leaves the load timer off.
    /// </summary>
    public void FirstPart()
    {
        cPartIndex = 0;
        is_partLoad = true;
    }

    public void Defeat(uint bonus)
    {
        main.ScoreAdd(bonus);
        cBossPart = null;
        is_partLoad = true;
    }

    public void ForceFinish()
    {
        if (cBossPart != null) {
            Destroy(cBossPart.gameObject);
        }
    }

    private void Awake()
    {
        time = 0;
        is_partLoad = false;
    }

    private void Start()
    {
        main.UIMgr.slider_bossPartCount.value = prefab_bossParts.Length;
        main.UIMgr.txt_bonus.text = string.Empty;
        triggerEvent_start.Run();
    }

    private void Update()
    {
        if (is_partLoad) {
            time += Time.deltaTime;
            if (time >= partLoadTime) {
                time = 0;
                is_partLoad = false;
                // Shows the parts still to come after this one, e.g. 3 parts and index 0 give 2.
                main.UIMgr.slider_bossPartCount.value = prefab_bossParts.Length - cPartIndex - 1;
                if (cPartIndex < prefab_bossParts.Length) {
                    cBossPart = Instantiate(prefab_bossParts[cPartIndex], AISTGEng.globalAISTGEng.space).GetComponent<AISTGEng_BossPart>();
                    cBossPart.Set(this);
                }
                else {
                    main.BossDefeat();
                }
                ++cPartIndex;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "bullet_player") {
            // Exit disables the bullet's collider, so each bullet hits at most once.
            collision.GetComponent<AISTGEng_Bullet>().Exit();
            if (cBossPart != null) {
                cBossPart.Hit(collision.GetComponent<AISTGEng_Bullet>().damage);
                main.ScoreAdd(scorePerShoot);
            }
        }
    }
}
