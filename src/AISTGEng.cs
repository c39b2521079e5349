/*
 * Runs one shoot-'em-up round. It owns the score, lives, bombs and point meter, moves and fires
 * the player from combined touch and keyboard input, and mirrors every change to the UI manager's
 * texts and sliders. Start spawns the background with its bullet cleaner, then the first player,
 * then the boss, and BossStart later sets the boss's parts going. Other objects reach the round
 * through globalAISTGEng. Game over freezes time, Finish destroys everything under space, and
 * OnDestroy restores the time scale and the menu tools.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng : MonoBehaviour
{
    /// <summary>
    /// Set in Start; spawners, bullets, items and objects read the current round through it.
    /// </summary>
    public static AISTGEng globalAISTGEng;
    /// <summary>
    /// Touch stick direction, each axis in -1..1, written by the UI manager and added to the
    /// keyboard axes in Update.
    /// </summary>
    [HideInInspector]
    public Vector2 inputVector;
    [HideInInspector]
    public bool is_slow;
    [HideInInspector]
    public GameObject handle_player;
    [HideInInspector]
    public AISTGEng_Player player;
    [HideInInspector]
    public GameObject handle_boss;

    public Quiz_CallAISTGEng main;
    public AudioSource bgm;
    public AISTGEng_UIMgr UIMgr;
    public AISTGEng_BulletCleaner bulletCleaner;
    public Transform space;
    public GameObject prefab_player;
    public GameObject prefab_backGround;
    public GameObject prefab_boss;
    public GameObject prefab_se;
    public Vector2 moveArea;
    public Vector2 spawnPoint;
    public uint highScore;
    public int initLife;
    public int initBomb;
    public int maxBomb;
    public int maxPoint;
    public float playerHitPointRadius;
    public float playerSpeed;
    public float playerSlowSpeed;
    public float playerBulletSpawnDelay;
    public bool is_gravity;

    private uint score;
    private int life;
    private int bomb;
    private int point;
    private bool is_shoot;
    private bool is_bomb;
    private bool prevShootChange;
    private float playerBulletSpawnTime;

    /// <summary>
    /// Hides the next button, lets the boss begin loading its first part, and plays the music at
    /// the volume from the saved settings.
    /// </summary>
    public void BossStart()
    {
        UIMgr.handle_btn_next.SetActive(false);
        handle_boss.GetComponent<AISTGEng_Boss>().FirstPart();
        bgm.volume = AIQSGEng.globalRoom.main.main.MenuMgr.globalSaveData.bgmVol;
        bgm.Play();
    }

    /// <summary>
    /// Each call consumes one life before spawning, so with initLife 3 the round allows three
    /// spawns (life 3→2→1→0) and the fourth call ends it. Any current player first gets its die
    /// animation, with SelfDestroy hooked to that animation's end, and is dropped from both
    /// references before the life check.
    /// </summary>
    public void PlayerSpawn()
    {
        if (player != null && player.ani != null) {
            player.ani.GetBehaviour<Ani_End>().OnAniEnd += player.SelfDestroy;
            player.ani.SetTrigger("die");
            player = null;
            handle_player = null;
        }
        // Out of lives: the current boss part is removed, time stops, the finish button appears
        // and the boss's fail event runs.
        if (life < 1) {
            handle_boss.GetComponent<AISTGEng_Boss>().ForceFinish();
            Time.timeScale = 0;
            UIMgr.handle_btn_finish.SetActive(true);
            handle_boss.GetComponent<AISTGEng_Boss>().triggerEvent_fail.Run();
            return;
        }
        --life;
        // A fresh player restarts with initBomb bombs and an empty point meter, and a bullet clear
        // is triggered around the spawn.
        bomb = initBomb;
        point = 0;
        handle_player = Instantiate(prefab_player, spawnPoint, new Quaternion(), space);
        player = handle_player.GetComponentInChildren<AISTGEng_Player>(true);
        player.Set(this, playerHitPointRadius);
        bulletCleaner.TriggerClear();
        UIMgr.slider_life.value = life;
        UIMgr.slider_bomb.value = bomb;
        UIMgr.slider_point.value = point;
    }

    /// <summary>
    /// Score text is nine zero-padded digits split in threes, e.g. 1234567 gives 001234567, then
    /// 001'234567, then 001'234'567.
    /// </summary>
    public void ScoreAdd(uint value)
    {
        score += value;
        UIMgr.txt_score.text = score.ToString("000000000").Insert(3, "'").Insert(7, "'");
        // Points only build while bombs are below the cap; each full maxPoint becomes a bomb and
        // the rest is kept. With maxPoint 100, point 90 and value 250: point 340, BombAdd(3),
        // point 40.
        if (bomb < maxBomb) {
            point += (int)value;
            if (point >= maxPoint) {
                BombAdd(point / maxPoint);
                point -= point / maxPoint * maxPoint;
            }
            UIMgr.slider_point.value = point;
        }
    }

    public void LifeAdd(int value)
    {
        life += value;
        UIMgr.slider_life.value = life;
    }

    /// <summary>
    /// Clamps at maxBomb but not at zero; the max marker shows only while bombs are at the cap.
    /// </summary>
    public void BombAdd(int value)
    {
        bomb += value;
        if (bomb > maxBomb)
            bomb = maxBomb;
        UIMgr.slider_bomb.value = bomb;
        if (bomb < maxBomb)
            UIMgr.handle_point_max.SetActive(false);
        else
            UIMgr.handle_point_max.SetActive(true);
    }

    public void ShootChange()
    {
        is_shoot = !is_shoot;
    }

    /// <summary>
    /// is_bomb blocks another bomb until Update sees the cleaner's clear end, so one bomb lasts the
    /// cleaner's triggerClearTime.
    /// </summary>
    public void Bomb()
    {
        if (!is_bomb && bomb > 0) {
            is_bomb = true;
            BombAdd(-1);
            bulletCleaner.TriggerClear();
        }
    }

    /// <summary>
    /// Records a new high score only when strictly above highScore.
    /// </summary>
    public void BossDefeat()
    {
        UIMgr.txt_finalScore.text = score.ToString("000000000").Insert(3, "'").Insert(7, "'");
        if (score > highScore) {
            main.RecordHighscore(score);
            UIMgr.handle_finish_high.SetActive(true);
        }
        UIMgr.handle_btn_finish.SetActive(true);
    }

    public void Finish()
    {
        main.Finish();
        // Destroy is deferred to the end of the frame, so childCount holds steady while the loop
        // walks the children of space.
        for (int a = 0; a < space.childCount; a++) {
            Destroy(space.GetChild(a).gameObject);
        }
        Destroy(gameObject);
    }

    private void Start()
    {
        globalAISTGEng = this;
        AIQSGEng.globalRoom.main.main.MenuMgr.ToolsEnabledSet(false);
        // space must be set before anything is instantiated into it, and the bullet cleaner must
        // exist before PlayerSpawn, which triggers a clear.
        space = AIQSGEng.globalRoom.main.main.space;
        UIMgr.slider_point.maxValue = maxPoint;
        bulletCleaner = Instantiate(prefab_backGround, space).GetComponentInChildren<AISTGEng_BulletCleaner>();
        score = 0;
        life = initLife;
        is_shoot = false;
        is_bomb = false;
        prevShootChange = false;
        PlayerSpawn();
        handle_boss = Instantiate(prefab_boss, space);
        handle_boss.GetComponent<AISTGEng_Boss>().Set(this);
    }

    private void Update()
    {
        //射击开关判断
        if (Input.GetAxis("shootChange") == 1) {
            // Edge detection: the toggle fires once when the axis reaches 1 and rearms only after
            // it leaves 1.
            if (!prevShootChange) {
                prevShootChange = true;
                is_shoot = !is_shoot;
            }
        }
        else {
            prevShootChange = false;
        }
        UIMgr.handle_shootChange_img.SetActive(!is_shoot);
        // Clears the bomb lock once the cleaner's clear has run out.
        if (is_bomb && !bulletCleaner.bulletClear)
            is_bomb = false;

        //玩家位置与动画
        if (handle_player != null) {
            // Touch and keyboard add per axis, clamped to -1..1; with playerSpeed 5 and a 0.02 s
            // frame, full input moves 0.1 units, kept within ±moveArea in local coordinates.
            Vector2 input = new Vector2(Mathf.Clamp(inputVector.x + Input.GetAxis("Horizontal"), -1, 1),
                                        Mathf.Clamp(inputVector.y + Input.GetAxis("Vertical"), -1, 1));
            handle_player.transform.localPosition = new Vector3(Mathf.Clamp(handle_player.transform.localPosition.x + input.x * (is_slow ? playerSlowSpeed : playerSpeed) * Time.deltaTime, -moveArea.x, moveArea.x),
                                                                Mathf.Clamp(handle_player.transform.localPosition.y + input.y * (is_slow ? playerSlowSpeed : playerSpeed) * Time.deltaTime, -moveArea.y, moveArea.y));
            player.ani.SetBool("left", input.x < 0);
            player.ani.SetBool("right", input.x > 0);
            //射击
            playerBulletSpawnTime += Time.deltaTime;
            // The timer is capped at the delay, so after a pause in shooting the first shot fires
            // at once when shooting resumes.
            if (playerBulletSpawnTime > playerBulletSpawnDelay)
                playerBulletSpawnTime = playerBulletSpawnDelay;
            if (playerBulletSpawnTime == playerBulletSpawnDelay && is_shoot) {
                playerBulletSpawnTime = 0;
                for (int i = 0; i < player.bulletSpawners.Length; i++) {
                    // beginSpawnCount 1 makes Spawn create one bullet; resetting it to 0 in the
                    // same frame means that, while the spawner's prevSpawnCount is 0, its own
                    // Update sees no change and spawns nothing extra.
                    player.bulletSpawners[i].beginSpawnCount = 1;
                    player.bulletSpawners[i].Spawn();
                    player.bulletSpawners[i].beginSpawnCount = 0;
                }
            }
        }

        //重力
        if (is_gravity)
            if (handle_player != null)
                handle_player.transform.position -= new Vector3(0, playerSpeed * 0.1f * Time.deltaTime);
    }

    private void OnDestroy()
    {
        // Undoes the time freeze of a game over.
        Time.timeScale = 1;
        AIQSGEng.globalRoom.main.main.MenuMgr.ToolsEnabledSet(true);
    }
}
