/*
 * Turns screen touches into presses on the note sliders under them, so several fingers can hold
 * different lanes at once. Each pointer that goes down is stored and judged at once as a tap on
 * every slider under it. Drags replace the stored data so its position stays current, and
 * pointer-up removes it by pointerId. Every frame, Update recomputes which sliders have a pointer
 * over them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 向触碰到的物体发出指针事件。
/// </summary>
public class AIMRGEng_RaycastStart : MonoBehaviour , IPointerDownHandler,IPointerUpHandler , IDragHandler
{
    /// <summary>
    /// 下落条组件们。
    /// </summary>
    public AIMRGEng_NoteSlider[] noteSliders;     //下落条组件们

    /// <summary>
    /// 指针-事件
    /// </summary>
    private List<PointerEventData> pointerEventDatas;    //指针-事件

    /// <summary>
    /// 指针落下。
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Kept so Update can keep raycasting this pointer for as long as it is held, which lets a
        // long note stay held.
        pointerEventDatas.Add(eventData);
        List<RaycastResult> _raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, _raycastResults);
        for (int i = 0; i < _raycastResults.Count; i++)
        {
            // The raycast returns every object under the pointer, so each overlapping slider gets
            // its own tap judgement.
            if(_raycastResults[i].gameObject.GetComponent<AIMRGEng_NoteSlider>()!=null)
            {
                _raycastResults[i].gameObject.GetComponent<AIMRGEng_NoteSlider>().PointerDown();
            }
        }
    }
    /// <summary>
    /// 指针抬起。
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        for (int i = 0; i < pointerEventDatas.Count; i++)
        {
            // Matching is by pointerId because each touch sends its own event data with its own
            // id.
            if(pointerEventDatas[i].pointerId== eventData.pointerId)
            {
                pointerEventDatas.RemoveAt(i);
            }
        }
    }
    /// <summary>
    /// 指针移动。
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        for (int i = 0; i < pointerEventDatas.Count; i++)
        {
            if (pointerEventDatas[i].pointerId == eventData.pointerId)
            {
                // Storing the newest data keeps the position current for the raycasts in Update.
                pointerEventDatas[i] = eventData;
            }
        }
    }

    /// <summary>
    /// 创建游戏。
    /// </summary>
    private void Awake()
    {
        pointerEventDatas = new List<PointerEventData>();
    }
    /// <summary>
    /// 每帧刷新。
    /// </summary>
    private void Update()
    {
        // All flags are cleared first, so a slider stays pressed only if some stored pointer is
        // over it this frame; a slider the finger has slid off goes back to false.
        for (int i = 0; i < noteSliders.Length; i++)
        {
            noteSliders[i].is_pointerDown = false;
        }

        for (int i = 0; i < pointerEventDatas.Count; i++)
        {
            List<RaycastResult> _raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(pointerEventDatas[i], _raycastResults);
            for (int j = 0; j < _raycastResults.Count; j++)
            {
                if (_raycastResults[j].gameObject.GetComponent<AIMRGEng_NoteSlider>() != null)
                {
                    _raycastResults[j].gameObject.GetComponent<AIMRGEng_NoteSlider>().is_pointerDown = true;
                }
            }
        }
    }
}
