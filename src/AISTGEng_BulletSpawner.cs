/*
 * Fires bursts of bullets and can steer them afterwards. Spawn creates beginSpawnCount bullets at
 * the spawner under the round's space, each property set to a base value plus a random share of
 * its spread, and tracks them. While working, Update prunes destroyed bullets and, depending on
 * fx, keeps pointing their velocity or acceleration at the player or boss. Any change of
 * beginSpawnCount fires a new burst, and RemoveBullets retires the tracked one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_BulletSpawner : MonoBehaviour
{
    public enum Type_Fx
    {
        None, 

        /// <summary>
        /// 初始速度朝向玩家
        /// </summary>
        InitToPlayer,

        /// <summary>
        /// 速度持续朝向玩家
        /// </summary>
        RotateToPlayer,
        
        /// <summary>
        /// 速度持续大小不变的朝向玩家
        /// </summary>
        AccToPlayer,

        /// <summary>
        /// 速度持续大小不变的朝向boss
        /// </summary>
        AccToBoss
    }

    public GameObject handle_spawn;
    public GameObject prefab_bullet;
    public AudioClip res_bullet;
    /// <summary>
    /// Count of the next burst; any change to it triggers Spawn in Update.
    /// </summary>
    public int beginSpawnCount;
    public Vector2 initSpeed;
    public Vector2 rand_speed;
    public Vector2 initAcc;
    public Vector2 rand_acc;
    public float initRotation;
    public float rand_rotation;
    public float initRotationSpeed;
    public float rand_rotationSpeed;
    public Vector2 initScale;
    public Vector2 rand_scale;
    public Vector2 initScaleSpeed;
    public Vector2 rand_scaleSpeed;
    public float initLifeTime;
    public Type_Fx fx;
    /// <summary>
    /// Speed or acceleration magnitude used by the fx modes.
    /// </summary>
    public float fx_arg;
    /// <summary>
    /// Angle in degrees added to the toward-player direction by InitToPlayer.
    /// </summary>
    public float fx_arg_angle;
    /// <summary>
    /// Extra rotation in degrees stepped per bullet within a burst.
    /// </summary>
    public float spawnCircleDelay;
    public bool destroyOnNoBullet;

    private List<GameObject> handle_bullets;
    private int prevSpawnCount;
    private bool is_working;
    private float cCircleDelay;

    public void Spawn()
    {
        // Only the new burst is tracked; bullets from earlier bursts keep flying but are no longer
        // steered or retired by RemoveBullets.
        handle_bullets.RemoveRange(0, handle_bullets.Count);
        cCircleDelay = 0;
        for (int a = 0; a < beginSpawnCount; a++) {
            handle_bullets.Add(Instantiate(prefab_bullet, transform.position, new Quaternion(), AISTGEng.globalAISTGEng.space));
            // Each spread is scaled by its own draw from -1..1, and a Vector2 spread scales both
            // axes by the same draw.
            handle_bullets[a].transform.Rotate(0, 0, initRotation + rand_rotation * Random.Range(-1f, 1f));
            handle_bullets[a].transform.localScale = initScale + rand_scale * Random.Range(-1f, 1f);
            AISTGEng_Bullet bullet = handle_bullets[a].GetComponent<AISTGEng_Bullet>();
            bullet.speed = initSpeed + rand_speed * Random.Range(-1f, 1f);
            bullet.acc = initAcc + rand_acc * Random.Range(-1f, 1f);
            bullet.rotationSpeed = initRotationSpeed + rand_rotationSpeed * Random.Range(-1f, 1f);
            bullet.scaleSpeed = initScaleSpeed + rand_scaleSpeed * Random.Range(-1f, 1f);
            bullet.lifeTime = initLifeTime;
            if (fx == Type_Fx.InitToPlayer && AISTGEng.globalAISTGEng.handle_player != null) {
                Vector2 toPlayer = (Vector2)(AISTGEng.globalAISTGEng.handle_player.transform.position - handle_bullets[a].transform.position).normalized;
                // Adds fx_arg along the direction to the player turned by fx_arg_angle; with the
                // player straight to the right and an angle of 90 this adds (0, fx_arg).
                bullet.speed += new Vector2(Mathf.Cos(Mathf.Atan2(toPlayer.y, toPlayer.x) + fx_arg_angle * Mathf.Deg2Rad), Mathf.Sin(Mathf.Atan2(toPlayer.y, toPlayer.x) + fx_arg_angle * Mathf.Deg2Rad)) * fx_arg;
            }
            if (spawnCircleDelay != 0) {
                // Bullets get 0, d, 2d, ... degrees on top, so 12 bullets with d = 30 cover a full
                // circle evenly; this sets their heading when speedLockToRotationY is on.
                bullet.transform.Rotate(0, 0, cCircleDelay);
                cCircleDelay += spawnCircleDelay;
            }
        }
        is_working = true;
        if (handle_spawn != null) {
            // Toggling off and on restarts the spawn effect object.
            handle_spawn.SetActive(false);
            handle_spawn.SetActive(true);
        }
        if (res_bullet != null) {
            Instantiate(AISTGEng.globalAISTGEng.prefab_se, AISTGEng.globalAISTGEng.space).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_bullet);
        }
    }

    public void RemoveBullets()
    {
        is_working = false;
        // Bullets of the burst that expired on their own are already destroyed.
        handle_bullets.RemoveAll(b => b == null);
        for (int a = 0; a < handle_bullets.Count; a++)
            handle_bullets[a].GetComponent<AISTGEng_Bullet>().Exit();
        handle_bullets.RemoveRange(0, handle_bullets.Count);
        if (destroyOnNoBullet)
            Destroy(gameObject);
    }

    private void Awake()
    {
        handle_bullets = new List<GameObject>();
        prevSpawnCount = 0;
        is_working = false;
    }

    private void Update()
    {
        if (is_working) {
            handle_bullets.RemoveAll(b => b == null);
            // RotateToPlayer overwrites each bullet's velocity every frame with fx_arg toward the
            // player; the AccTo modes instead set an acceleration of size fx_arg toward the player
            // or boss.
            if (fx == Type_Fx.RotateToPlayer)
                if (AISTGEng.globalAISTGEng.handle_player != null)
                    for (int a = 0; a < handle_bullets.Count; a++)
                        handle_bullets[a].GetComponent<AISTGEng_Bullet>().speed = (Vector2)(AISTGEng.globalAISTGEng.handle_player.transform.position - handle_bullets[a].transform.position).normalized * fx_arg;
            if (fx == Type_Fx.AccToPlayer)
                if (AISTGEng.globalAISTGEng.handle_player != null)
                    for (int a = 0; a < handle_bullets.Count; a++)
                        handle_bullets[a].GetComponent<AISTGEng_Bullet>().acc = (Vector2)(AISTGEng.globalAISTGEng.handle_player.transform.position - handle_bullets[a].transform.position).normalized * fx_arg;
            if (fx == Type_Fx.AccToBoss)
                if (AISTGEng.globalAISTGEng.handle_boss != null)
                    for (int a = 0; a < handle_bullets.Count; a++)
                        handle_bullets[a].GetComponent<AISTGEng_Bullet>().acc = (Vector2)(AISTGEng.globalAISTGEng.handle_boss.transform.position - handle_bullets[a].transform.position).normalized * fx_arg;
        }
        // Setting the count back to 0 also calls Spawn, which spawns nothing but drops tracking of
        // the previous burst.
        if (beginSpawnCount != prevSpawnCount) {
            prevSpawnCount = beginSpawnCount;
            Spawn();
        }
    }
}
