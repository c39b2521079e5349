/*
 * Player-ship logic for the shooting minigame. The ship starts with its hit point disabled and
 * Update re-enables it after 3 seconds. OnTriggerStay2D checks each overlap by tag. Enemy bullets
 * are always removed, and they, like a boss whose enableHitPlayer is set, cost a life only while
 * the hit point is active. Items give a life or score and are then destroyed.
 */
using UnityEngine;

public class AISTGEng_Player : MonoBehaviour
{
    public AISTGEng main;
    public Animator ani;
    public bool disableHitPoint = true;
    public Collider2D hitPoint;
    public AISTGEng_BulletSpawner[] bulletSpawners;
    public bool autoGetItem;
    public AudioClip res_death;

    float time;

    public void Set(AISTGEng main, float hitPointRadius)
    {
        // Set needs hitPoint to be a CircleCollider2D, because the cast throws otherwise.
        this.main = main;
        ((CircleCollider2D)this.hitPoint).radius = hitPointRadius;
    }

    public void SelfDestroy()
    {
        UnityEngine.Object.Destroy(gameObject);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "bullet_enemy")
        {
            // The bullet is removed even while the hit point is disabled.
            collision.GetComponent<AISTGEng_Bullet>().Exit();

            if (!disableHitPoint)
            {
                // On a hit, the hit collider is turned off before main.PlayerSpawn runs and the
                // death sound plays.
                hitPoint.enabled = false;

                main.PlayerSpawn();

                Instantiate(AIQSGEng.globalRoom.main.main.prefab_se, AIQSGEng.globalRoom.main.main.snds).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_death);
            }
        }

        if (collision.tag == "boss" && !disableHitPoint && collision.GetComponent<AISTGEng_Boss>().enableHitPlayer)
        {
            hitPoint.enabled = false;

            main.PlayerSpawn();

            Instantiate(AIQSGEng.globalRoom.main.main.prefab_se, AIQSGEng.globalRoom.main.main.snds).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_death);
        }

        if (collision.tag == "item")
        {
            if (collision.GetComponent<AISTGEng_Item>().is_life)
                main.LifeAdd(1);

            else
                main.ScoreAdd(collision.GetComponent<AISTGEng_Item>().score);

            Destroy(collision.gameObject);
        }
    }

    void Awake()
    {
        time = 0.0f;
    }

    void Update()
    {
        if (disableHitPoint)
        {
            // The timer runs only while disableHitPoint is true. At 60 fps, about 180 frames pass
            // before the hit point is enabled.
            time += Time.deltaTime;

            if (time >= 3.0f)
            {
                // The timer is reset so that a later disabled period counts from zero again.
                time = 0.0f;
                disableHitPoint = false;

                ani.SetBool("disableHitPoint", false);
            }
        }
    }
}
