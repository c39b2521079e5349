/*
 * Runs a grid of lights that is solved when each light's on/off state matches a target pattern.
 * Start creates lightCount lights from the prefab, builds the target from correctOn, switches on
 * initOn and counts how many lights already match. Each click flips the clicked light and, in
 * tenMode, its four grid neighbours, keeping the match count current. Once every light matches,
 * interaction is switched off and the event runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 【组件】の环境谜题-电路谜题。
/// </summary>
public class Quiz_Circuit : MonoBehaviour
{
    /// <summary>
    /// 灯泡的群。
    /// </summary>
    public Transform lights;        //灯泡的群
    /// <summary>
    /// 【自身文件】可更改交互性其组件。
    /// </summary>
    public CanvasGroup canvasGroup;  //【自身文件】可更改交互性其组件
    /// <summary>
    /// 【预制物】灯泡。
    /// </summary>
    public GameObject prefab_light; //【预制物】灯泡

    /// <summary>
    /// 初始化时哪些灯泡默认点亮。
    /// </summary>
    [Tooltip("初始化时哪些灯泡默认点亮。")]
    public int[] initOn;            //初始化时哪些灯泡默认点亮
    /// <summary>
    /// 哪些灯泡点亮时正确。
    /// </summary>
    [Tooltip("哪些灯泡点亮时正确。")]
    public int[] correctOn;   //哪些灯泡点亮时正确
    /// <summary>
    /// 总灯泡数。
    /// </summary>
    [Tooltip("总灯泡数。")]
    public int lightCount = 25;         //总灯泡数
    /// <summary>
    /// 是否开启十字开关灯模式。
    /// </summary>
    [Tooltip("是否开启十字开关灯模式。")]
    public bool tenMode;            //是否开启十字开关灯模式
    /// <summary>
    /// 十字开关灯模式：水平灯泡数。
    /// </summary>
    [Tooltip("十字开关灯模式：水平灯泡数。")]
    public int hLightCount = 5;    //十字开关灯模式：水平灯泡数
    /// <summary>
    /// 正确时启动的事件。
    /// </summary>
    [Tooltip("正确时启动的事件。")]
    public AIQSGEng_Event triggerEvent;  //正确时启动的事件
    /// <summary>
    /// 按下灯泡时的音效。
    /// </summary>
    [Tooltip("按下灯泡时的音效。")]
    public AudioClip res_light;         //按下灯泡时的音效

    /// <summary>
    /// 操作用的灯泡组件群。
    /// </summary>
    private QuizPart_Light[] handle_lights;            //操作用的灯泡组件群
    /// <summary>
    /// 正确时的灯泡开关矩阵。
    /// </summary>
    private bool[] correctMatrix;        //正确时的灯泡开关矩阵
    /// <summary>
    /// 已正确的灯泡数。
    /// </summary>
    private int correctCount;           //已正确的灯泡数

    /// <summary>
    /// 点击灯泡时的方法。
    /// </summary>
    public void Click(int index)
    {
        SwitchLight(index);
        if (tenMode)
        {
            // The grid is hLightCount wide. With 5 per row, clicking 7 also flips 2 and 12 above
            // and below it, and 6 and 8 beside it.
            if (index - hLightCount >= 0) { SwitchLight(index - hLightCount); }
            if (index + hLightCount < lightCount) { SwitchLight(index + hLightCount); }
            // A light at the start or end of a row has no neighbour on that side, so the modulo
            // checks keep the flip from wrapping onto the previous or next row.
            if (index % hLightCount != 0) { SwitchLight(index - 1); }
            if (index % hLightCount != hLightCount - 1) { SwitchLight(index + 1); }
        }

        // correctCount counts the lights that match the target, so reaching lightCount means every
        // one of them does.
        if (correctCount == lightCount)
        {
            canvasGroup.interactable = false;
            triggerEvent.Run();
        }

        // The click sound is created under the global room on every click, the solving click
        // included.
        Instantiate(
          AIQSGEng.globalRoom.main.main.prefab_se,
          AIQSGEng.globalRoom.transform
          ).GetComponent<Se>().Set(AIQSGEng.globalRoom.main.main, false, res_light);
    }
    /// <summary>
    /// 取消时的方法。
    /// </summary>
    public void ClickCancel()
    {
        // Closes the puzzle without running the event.
        Destroy(gameObject);
    }

    /// <summary>
    /// 切换灯泡。
    /// </summary>
    private void SwitchLight(int index)
    {
        handle_lights[index].SetOn(!handle_lights[index].is_on);
        // Each flip moves one light between matching and not matching, so the count changes by
        // exactly one either way.
        if (handle_lights[index].is_on == correctMatrix[index])
        {
            correctCount++;
        }
        else
        {
            correctCount--;
        }
    }

    /// <summary>
    /// 开始。
    /// </summary>
    private void Start()
    {
        handle_lights = new QuizPart_Light[lightCount];
        correctMatrix = new bool[lightCount];

        // Entries in correctOn and initOn are light indices and must lie from 0 to lightCount - 1.
        for (int i = 0; i < correctOn.Length; i++)
        {
            correctMatrix[correctOn[i]] = true;
        }

        for (int i = 0; i < lightCount; i++)
        {
            handle_lights[i] = Instantiate(prefab_light, lights).GetComponent<QuizPart_Light>();
            handle_lights[i].Set(this, i, false);
        }

        for (int i = 0; i < initOn.Length; i++)
        {
            handle_lights[initOn[i]].SetOn(true);
        }

        correctCount = 0;

        // The count is built from scratch here; after this, only SwitchLight changes it.
        for (int i = 0; i < lightCount; i++)
        {
            if (handle_lights[i].is_on == correctMatrix[i]) { correctCount++; }
        }
    }
}
