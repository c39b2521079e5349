using UnityEngine;

/// <summary>
/// [组件]环境谜题-旋转谜题的组成部分-可旋转的部分。
/// </summary>
public class QuizPart_Roll : MonoBehaviour
{
    /// <summary>
    /// 核心物体。
    /// </summary>
    public Quiz_Roll main;    //核心物体

    /// <summary>
    /// 滑块的滑动范围y。
    /// </summary>
    [Tooltip("滑块的滑动范围y。")]
    public float levelY;      //滑块的滑动范围y
    /// <summary>
    /// 将滑块均分成几块？（第0块固定为正确块）
    /// </summary>
    [Tooltip("将滑块均分成几块？（第0块固定为正确块）")]
    public int level;         //将滑块均分成几块？（第0块固定为正确块）
    /// <summary>
    /// 卷动总时间。
    /// </summary>
    [Tooltip("卷动总时间。")]
    public float rollTime = 0.5f;     //卷动总时间
    /// <summary>
    /// 当前是第几块？
    /// </summary>
    [HideInInspector]
    public int cLevel;    //当前是第几块？

    /// <summary>
    /// 自身的变换信息。
    /// </summary>
    private RectTransform rectTransform;    //自身的变换信息
    /// <summary>
    /// 单块的大小。
    /// </summary>
    private float sizePerLevel;       //单块的大小
    /// <summary>
    /// 卷动速度。
    /// </summary>
    private float rollSpeed;          //卷动速度
    /// <summary>
    /// 卷动目标y。
    /// </summary>
    private float rollTarget;          //卷动目标y
    /// <summary>
    /// 已经卷动的时间。
    /// </summary>
    private float cTime;              //已经卷动的时间
    /// <summary>
    /// 已开始卷动吗？
    /// </summary>
    private bool is_roll;             //已开始卷动吗？

    /// <summary>
    /// 初始化。
    /// </summary>
    public void Set(Quiz_Roll main, int level)
    {
        this.main = main;
        cLevel = level;
        // The strip is split into level + 1 slots. The extra slot at level * size is the wrap copy
        // used when rolling down past 0. For example, levelY 600 and level 5 give 100 per slot.
        sizePerLevel = levelY / (this.level + 1);

        // rectTransform is fetched in Awake, so Set must run after this object's Awake.
        rectTransform.anchoredPosition = new Vector2(0, cLevel * sizePerLevel);
    }
    /// <summary>
    /// 更改块（惰性更新）。升级
    /// </summary>
    public void ChangeLevelUp()
    {
        // The control buttons stay hidden for the whole roll. Update shows them again when it
        // ends.
        main.handle_btns_ctrl.SetActive(false);
        // cLevel wraps to 0 after level - 1. From slot 4 of 5 the target becomes 0, so the speed
        // is negative and the strip rolls back across all slots.
        cLevel++; if (cLevel >= level) { cLevel -= level; }

        rollTarget = cLevel * sizePerLevel;
        // The speed is constant so the strip arrives in rollTime. For example, 100 units over 0.5
        // s gives 200 units/s.
        rollSpeed = (rollTarget - rectTransform.anchoredPosition.y) / rollTime;

        is_roll = true;
    }
    /// <summary>
    /// 更改块（惰性更新）。降级
    /// </summary>
    public void ChangeLevelDown()
    {
        main.handle_btns_ctrl.SetActive(false);
        // Below 0, the strip first snaps to the wrap copy at level * size and then rolls down to
        // level - 1, so it keeps moving the same way.
        cLevel--; if (cLevel < 0) { rectTransform.anchoredPosition = new Vector2(0, level * sizePerLevel); cLevel += level; }

        rollTarget = cLevel * sizePerLevel;
        rollSpeed = (rollTarget - rectTransform.anchoredPosition.y) / rollTime;

        is_roll = true;
    }

    /// <summary>
    /// 创建时。
    /// </summary>
    private void Awake()
    {
        cLevel = 0;
        rectTransform = GetComponent<RectTransform>();
        is_roll = false;
    }
    /// <summary>
    /// 每帧刷新。
    /// </summary>
    private void Update()
    {
        if (is_roll)
        {
            cTime += Time.deltaTime;
            // The last step snaps to the exact target, so per-frame steps leave no drift.
            if (cTime >= rollTime)
            {
                cTime = 0;
                // The check runs before the buttons come back, so a solved puzzle keeps them
                // hidden.
                main.CheckCorrect();
                rectTransform.anchoredPosition = new Vector2(0, rollTarget);
                is_roll = false;
                if (!main.is_correct)
                {
                    main.handle_btns_ctrl.SetActive(true);
                }
            }
            else
            {
                rectTransform.anchoredPosition += new Vector2(0, rollSpeed * Time.deltaTime);
            }
        }
    }
}
