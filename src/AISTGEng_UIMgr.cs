/*
 * Bridges the touch HUD to the round: button callbacks forward the shoot toggle, slow mode and
 * bomb to AISTGEng, and Update turns one tracked finger into a virtual stick written to
 * inputVector. A finger stays tracked by id until it leaves the touch list, after which the handle
 * and the input return to zero.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_UIMgr : MonoBehaviour
{
    public AISTGEng main;
    public RectTransform arrow;
    public RectTransform arrow_handle;
    public Text txt_score;
    public Text txt_bonus;
    public Text txt_time;
    public Text txt_finalScore;
    public Slider slider_life;
    public Slider slider_bomb;
    public Slider slider_point;
    public Slider slider_bossPartCount;
    public GameObject handle_point_max;
    public GameObject handle_bomb;
    public GameObject handle_shootChange_img;
    public GameObject handle_btn_next;
    public GameObject handle_btn_finish;
    public GameObject handle_finish_high;
    public Color color_arrow_off;
    public Color color_arrow_on;

    /// <summary>
    /// Id of the finger driving the stick; -1 means none.
    /// </summary>
    private int cTouchFingerId;

    public void ShootChange()
    {
        main.ShootChange();
    }

    public void SlowOn()
    {
        main.is_slow = true;
    }

    public void SlowOff()
    {
        main.is_slow = false;
    }

    public void Bomb()
    {
        main.Bomb();
    }
    
    private void Awake()
    {
        cTouchFingerId = -1;
    }

    private void Update()
    {
        bool is_InputArrow = false;
        // The tracked finger is read each frame; with none tracked, the first touch captures the
        // stick, and a tracked finger is clamped to the stick bounds.
        for (int i = 0; i < Input.touches.Length; i++) {
            if (cTouchFingerId != -1 && Input.touches[i].fingerId == cTouchFingerId) {
                // Offset from anchoredPosition plus half the rect size, clamped to the rect's half
                // size and scaled to -1..1 per axis; with a 200 by 200 rect, an offset of (50,
                // -150) clamps to (50, -100) and gives (0.5, -1).
                Vector2 deltaPos = Input.touches[i].position
                                 - arrow.anchoredPosition
                                 - arrow.rect.size / 2;
                deltaPos = new Vector2(Mathf.Clamp(deltaPos.x, -arrow.rect.size.x / 2, arrow.rect.size.x / 2),
                                       Mathf.Clamp(deltaPos.y, -arrow.rect.size.y / 2, arrow.rect.size.y / 2));
                arrow_handle.anchoredPosition = deltaPos;
                deltaPos /= arrow.rect.size / 2;
                main.inputVector = deltaPos;
                is_InputArrow = true;
                break;
            }
            if (cTouchFingerId != -1)
                continue;
            cTouchFingerId = Input.touches[i].fingerId;
            // The capturing touch is not clamped, so it may exceed 1 on an axis; AISTGEng clamps
            // the combined input to -1..1.
            Vector2 deltaPos2 = Input.touches[i].position
                              - arrow.anchoredPosition
                              - arrow.rect.size / 2;
            arrow_handle.anchoredPosition = deltaPos2;
            deltaPos2 /= arrow.rect.size / 2;
            main.inputVector = deltaPos2;
            is_InputArrow = true;
            break;
        }
        if (!is_InputArrow) {
            cTouchFingerId = -1;
            arrow_handle.anchoredPosition = new Vector3(0, 0);
            main.inputVector = new Vector2(0, 0);
        }
    }
}
