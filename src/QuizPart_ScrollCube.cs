/*
 * Lets the player drag a physics block toward the pointer, optionally along one axis only, and
 * tells the puzzle controller when the block sits on the target. The block is frozen except while
 * a pointer is down on it. Each drag event zeroes its velocity and pushes it with a force
 * proportional to the gap between the pointer and the block, measured in the parent's local space.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 【组件】の环境谜题-磁铁谜题的组成部分-滚动的方块。
/// </summary>
public class QuizPart_ScrollCube : MonoBehaviour,IPointerDownHandler,IDragHandler,IPointerUpHandler
{
    /// <summary>
    /// 核心物体。
    /// </summary>
    public Quiz_ScrollCube main;

    /// <summary>
    /// 自身的刚体。
    /// </summary>
    public Rigidbody2D rBody;
    /// <summary>
    /// 拖拽方式。
    /// </summary>
    public Type_DragMethod dragMethod;  //拖拽方式
    /// <summary>
    /// 移动速度。
    /// </summary>
    public float speed;
    /// <summary>
    /// 是否启动？
    /// </summary>
    public bool is_active;

    /// <summary>
    /// 指针落下。
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Frees position but keeps rotation locked, so the block can slide while held but cannot
        // spin.
        rBody.constraints = RigidbodyConstraints2D.FreezeRotation;
    }
    /// <summary>
    /// 指针拖动。
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        // The screen point is converted with this camera, so without one the drag event is
        // skipped.
        if (eventData.enterEventCamera == null)
        {
            return;
        }

        Vector2 localPos;
        bool _ok = RectTransformUtility.ScreenPointToLocalPointInRectangle(transform.parent.GetComponent<RectTransform>(), eventData.position, eventData.enterEventCamera, out localPos);

        if (_ok)
        {
            // Velocity is reset before each push, so the force does not add onto motion left over
            // from earlier drag events.
            rBody.velocity = Vector2.zero;
            switch (dragMethod)
            {
                case Type_DragMethod.None:
                    {
                        // Example: a pointer 30 units right of the block and 10 below it, with
                        // speed 2, gives a force of (60, -20).
                        rBody.AddForce((localPos - GetComponent<RectTransform>().anchoredPosition) * speed);
                    }
                    break;
                case Type_DragMethod.LimitHorizontal:
                    {
                        // Only the horizontal gap is kept, so the block cannot be pushed up or
                        // down.
                        rBody.AddForce(new Vector2(localPos.x - GetComponent<RectTransform>().anchoredPosition.x, 0) * speed);
                    }
                    break;
                case Type_DragMethod.LimitVertical:
                    {
                        rBody.AddForce(new Vector2(0, localPos.y - GetComponent<RectTransform>().anchoredPosition.y) * speed);
                    }
                    break;
                // No force is added, and because velocity was just zeroed the block stays where it
                // is.
                case Type_DragMethod.LimitAll:
                    {
                        //nothing
                    }
                    break;
            }
        }
    }
    /// <summary>
    /// 指针抬起。
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        // Freezes position and rotation on release, so the block stops where it was let go.
        rBody.constraints = RigidbodyConstraints2D.FreezeAll;
    }

    /// <summary>
    /// 方块的某次碰撞。
    /// </summary>
    private void OnTriggerStay2D(Collider2D collision)
    {
        // Only an active block counts. The check repeats on every physics step for as long as the
        // block overlaps the tagged collider.
        if (is_active && collision.tag == "scrollCube_target")
        {
            main.Finish();
        }
    }

    /// <summary>
    /// 拖拽方式的枚举。
    /// </summary>
    public enum Type_DragMethod
    {
        None,
        LimitHorizontal,
        LimitVertical,
        LimitAll
    }
}
