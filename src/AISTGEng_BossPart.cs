/*
 * One boss phase with its own HP, time limit and decaying bonus. While alive it moves the boss to
 * bossPos each frame, shows the bonus and time, and drives the boss's HP mask. Finish runs when HP
 * reaches zero or the timer runs out, so a timed-out part also pays its remaining bonus. It then
 * drops pointCount point items, plays snd and destroys itself, after which OnDestroy clears the
 * boss's hit flag and the name tip.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_BossPart : MonoBehaviour
{
    public AISTGEng_Boss main;
    public Animator ani;
    public Transform bossPos;
    public float bossRot;
    public string partName;
    public int maxHp;
    public float totalTime;
    public int bonus;
    public int bonusDecSpeed;
    public int pointCount;
    public bool enableHitPlayer;
    public AudioClip snd;

    private GameObject handle_partNameTip;
    private int cHp;
    private float cTime;
    private float cBonus;

    public void Set(AISTGEng_Boss main)
    {
        this.main = main;
    }

    public void Hit(int damage)
    {
        cHp -= damage;
        // The mask cutoff grows as HP falls, e.g. maxHp 100 and cHp 25 give 0.75.
        main.imgMask_hp.alphaCutoff = 1 - (float)cHp / maxHp;
        ani.SetFloat("hp", (float)cHp / maxHp);
        if (cHp <= 0) {
            cHp = 0;
            Finish();
        }
    }

    private void Finish()
    {
        // The fractional bonus is truncated before paying.
        main.Defeat((uint)cBonus);
        main.imgMask_hp.alphaCutoff = 1;
        main.main.UIMgr.txt_bonus.color = new Color(0, 1, 1, 1);
        main.main.UIMgr.txt_time.text = "000.00";
        for (int a = 0; a < pointCount; a++) {
            Instantiate(main.prefab_item_point, main.transform.position, new Quaternion(), main.main.space).GetComponent<AISTGEng_Item>().Set(main.main);
        }
        Instantiate(AIQSGEng.globalRoom.main.main.prefab_se, AIQSGEng.globalRoom.main.main.snds).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, snd);
        Destroy(gameObject);
    }

    private void Start()
    {
        cHp = maxHp;
        cTime = totalTime;
        cBonus = bonus;
        main.enableHitPlayer = enableHitPlayer;
        main.imgMask_hp.alphaCutoff = 0;
        ani.SetFloat("hp", 1);
        main.main.UIMgr.txt_bonus.color = new Color(1, 1, 1, 1);
        handle_partNameTip = Instantiate(main.prefab_partNameTip, main.main.UIMgr.transform);
        handle_partNameTip.GetComponent<AISTGEng_PartNameTip>().txt.text = partName;
    }

    private void Update()
    {
        main.transform.position = bossPos.position;
        main.transform.localEulerAngles = new Vector3(0, 0, bossRot);
        cTime -= Time.deltaTime;
        // Kept as a float so that it drains bonusDecSpeed a second at any frame rate; it is shown
        // and paid whole.
        cBonus -= bonusDecSpeed * Time.deltaTime;
        if (cBonus < 0)
            cBonus = 0;
        if (cTime <= 0) {
            Finish();
            return;
        }
        // e.g. 4000 gives +000004000, then +000'004000, then +000'004'000.
        main.main.UIMgr.txt_bonus.text = ((int)cBonus).ToString("+000000000").Insert(4, "'").Insert(8, "'");
        main.main.UIMgr.txt_time.text = cTime.ToString("000.00");
    }

    private void OnDestroy()
    {
        main.enableHitPlayer = false;
        Destroy(handle_partNameTip);
    }
}
