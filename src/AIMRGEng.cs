using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 【游戏】の音节游戏。
/// </summary>
public class AIMRGEng : MonoBehaviour
{
    /// <summary>
    /// 调用此游戏的按钮组件。
    /// </summary>
    public Quiz_CallAIMRGEng main;        //调用此游戏的按钮组件

    /// <summary>
    /// 控制谱面的动画机。
    /// </summary>
    public Animator ani_beatmap;      //控制谱面的动画机
    /// <summary>
    /// 完成时的显示物体。
    /// </summary>
    public GameObject handle_finish;  //完成时的显示物体
    /// <summary>
    /// 新纪录时的显示物体。
    /// </summary>
    public GameObject handle_highScore; //新纪录时的显示物体
    /// <summary>
    /// 显示combo的文字组件。
    /// </summary>
    public Text txt_combo;            //显示combo的文字组件
    /// <summary>
    /// 显示score的文字组件。
    /// </summary>
    public Text txt_score;            //显示score的文字组件
    /// <summary>
    /// 显示rank的文字组件。
    /// </summary>
    public Text txt_rank;             //显示rank的文字组件
    /// <summary>
    /// 显示finalScore的文字组件。
    /// </summary>
    public Text txt_finalScore;       //显示finalScore的文字组件
    /// <summary>
    /// 显示info的文字组件。
    /// </summary>
    public Text txt_info;             //显示info的文字组件
    /// <summary>
    /// 音符本体的预制物。
    /// </summary>
    public GameObject prefab_note;    //音符本体的预制物
    /// <summary>
    /// 长音符本体的预制物。
    /// </summary>
    public GameObject prefab_longNote;  //长音符本体的预制物
    /// <summary>
    /// “完美”判定的颜色。
    /// </summary>
    public Color perfectColor;        //“完美”判定的颜色
    /// <summary>
    /// “好”判定的颜色。
    /// </summary>
    public Color goodColor;             //“好”判定的颜色
    /// <summary>
    /// “坏”判定的颜色。
    /// </summary>
    public Color badColor;            //“坏”判定的颜色
    /// <summary>
    /// “错过”判定的颜色。
    /// </summary>
    public Color missColor;           //“错过”判定的颜色
    /// <summary>
    /// 音符移动速度
    /// </summary>
    public float noteSpeed;         //音符移动速度
    /// <summary>
    /// 判定到达滑动条下时，音符延迟时间s。
    /// </summary>
    public float judgeDelay;       //判定到达底线的延迟时间
    /// <summary>
    /// 全局时间倍率。
    /// </summary>
    public float timeScale;        //全局时间倍率
    /// <summary>
    /// “Perfect”判定的距离区域。
    /// </summary>
    public float perfectRange;  //“Perfect”判定的距离区域
    /// <summary>
    /// “Good”判定的距离区域。
    /// </summary>
    public float goodRange;     //“Good”判定的距离区域
    /// <summary>
    /// “Bad”判定的距离区域。
    /// </summary>
    public float badRange;      //“Bad”判定的距离区域
    /// <summary>
    /// 游戏总音符数。
    /// </summary>
    public int noteCount;      //游戏总音符数
    /// <summary>
    /// 完美-获得的分数。
    /// </summary>
    public uint perfectScore;     //完美-获得的分数
    /// <summary>
    /// 好-获得的分数。
    /// </summary>
    public uint goodScore;     //好-获得的分数
    /// <summary>
    /// combo对所获得分数的乘数。
    /// </summary>
    public uint comboMultipleScore;        //combo对所获得分数的乘数
    /// <summary>
    /// S评级的最低分。
    /// </summary>
    public int SScore;        //S评级的最低分
    /// <summary>
    /// A评级的最低分。
    /// </summary>
    public int AScore;        //A评级的最低分
    /// <summary>
    /// B评级的最低分。
    /// </summary>
    public int BScore;        //B评级的最低分
    /// <summary>
    /// C评级的最低分。
    /// </summary>
    public int CScore;        //C评级的最低分
    /// <summary>
    /// D评级的最低分。
    /// </summary>
    public int DScore;        //D评级的最低分
    /// <summary>
    /// 最高分数。
    /// </summary>
    public uint highScore;    //最高分数

    /// <summary>
    /// 判定的类型。
    /// </summary>
    public enum Type_NoteJudge { Miss,Bad,Good, Perfect };   //判定类型

    /// <summary>
    /// 当前总分数。
    /// </summary>
    private uint score;          //当前总分数
    /// <summary>
    /// combo的最大值。
    /// </summary>
    private int maxComboCount;       //combo的最大值
    /// <summary>
    /// 当前combo数。
    /// </summary>
    private int comboCount;     //当前combo数
    /// <summary>
    /// 击打“完美”音符的次数。
    /// </summary>
    private int perfectCount;     //击打“完美”音符的次数
    /// <summary>
    /// 击打“好”音符的次数。
    /// </summary>
    private int goodCount;     //击打“好”音符的次数
    /// <summary>
    /// 击打“坏”音符的次数。
    /// </summary>
    private int badCount;       //击打“坏”音符的次数
    /// <summary>
    /// 击打“错过”音符的次数。
    /// </summary>
    private int missCount;      //击打“错过”音符的次数

    /// <summary>
    /// 击打音符。
    /// </summary>
    public void NoteHit(Type_NoteJudge noteJudge)
    {
        switch (noteJudge)
        {
            case Type_NoteJudge.Perfect:
                {
                    // comboCount is a positive streak for hits and a negative streak for bad or
                    // miss. The first hit after misses resets it to 0, then 1.
                    if (comboCount<0) { comboCount = 0; }
                    comboCount++;
                    perfectCount++;
                    // The combo bonus grows with the streak. For example, perfectScore 300,
                    // multiplier 10 and combo 5 give 350.
                    score += perfectScore + (uint)comboCount * comboMultipleScore;
                    txt_combo.color = perfectColor;
                }
                break;
            case Type_NoteJudge.Good:
                {
                    if (comboCount < 0) { comboCount = 0; }
                    comboCount++;
                    goodCount++;
                    score += goodScore + (uint)comboCount * comboMultipleScore;
                    txt_combo.color = goodColor;
                }
                break;
            case Type_NoteJudge.Bad:
                {
                    // Bad and Miss add no score.
                    if (comboCount > 0) { comboCount = 0; }
                    comboCount--;
                    badCount++;
                    txt_combo.color = badColor;
                }
                break;
            case Type_NoteJudge.Miss:
                {
                    if (comboCount > 0) { comboCount = 0; }
                    comboCount--;
                    missCount++;
                    txt_combo.color = missColor;
                }
                break;
        }
        // maxComboCount only ever records positive streaks.
        if (comboCount > maxComboCount) { maxComboCount = comboCount; }
        txt_combo.text = "x" + comboCount.ToString();
        // Nine digits with separators, e.g. 1234567 becomes "001'234'567".
        txt_score.text=score.ToString("000000000").Insert(3, "'").Insert(7, "'");
    }

    /// <summary>
    /// 加载谱面。
    /// </summary>
    public void LoadBeatMap()
    {
        ani_beatmap.SetTrigger("start");
    }
    /// <summary>
    /// 击败。(游戏结束)
    /// </summary>
    public void Defeat()
    {
        timeScale = 1;
        // The nested thresholds assume D <= C <= B <= A <= S. Anything below DScore is rank F.
        if (score >= DScore)
        {
            if (score >= CScore)
            {
                if (score >= BScore)
                {
                    if (score >= AScore)
                    {
                        if (score >= SScore)
                        {
                            txt_rank.text = "S";
                        }
                        else
                        {
                            txt_rank.text = "A";
                        }
                    }
                    else
                    {
                        txt_rank.text = "B";
                    }
                }
                else
                {
                    txt_rank.text = "C";
                }
            }
            else
            {
                txt_rank.text = "D";
            }
        }
        else
        {
            txt_rank.text = "F";
        }

        txt_finalScore.text = score.ToString("000000000").Insert(3, "'").Insert(7, "'");

        // A new record goes to the launcher, which hands it to the next run.
        if (score > highScore)
        {
            main.RecordHighScore(score);
            handle_highScore.SetActive(true);
        }

        // noteCount is overwritten with the number of notes actually judged.
        noteCount = perfectCount + goodCount + badCount + missCount;
        txt_info.text =
            string.Format(
                "Combo: {0} / {1}\n<color=#00ffff>Perfect:</color> {2}\n<color=#00ff00>Good:</color> {3}\n<color=#ff0000>Bad:</color> {4}\n<color=#000000>Miss:</color> {5}",
                maxComboCount,noteCount, perfectCount, goodCount, badCount, missCount);

        handle_finish.SetActive(true);
    }

    /// <summary>
    /// 关闭(游戏结束)
    /// </summary>
    public void Finish()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// 游戏创建。
    /// </summary>
    private void Awake()
    {
        maxComboCount = 0;
        comboCount = 0;
        perfectCount = 0;
        goodCount = 0;
        badCount = 0;
        missCount = 0;
    }
    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        // Tools stay disabled for as long as the game object exists. OnDestroy turns them back on.
        AIQSGEng.globalRoom.main.main.MenuMgr.ToolsEnabledSet(false);
        // Defeat runs when the animation's end behaviour fires.
        ani_beatmap.GetBehaviour<Ani_End>().OnAniEnd = Defeat;
    }
    /// <summary>
    /// 游戏销毁。
    /// </summary>
    private void OnDestroy()
    {
        AIQSGEng.globalRoom.main.main.MenuMgr.ToolsEnabledSet(true);
    }
}
