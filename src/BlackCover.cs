/*
 * Sizes the four border panels to fill the gap between the canvas and the main area; e.g. a
 * 1920-wide canvas around a 1440-wide main area gives two 240-wide side bars.
 */
using UnityEngine;

public class BlackCover : MonoBehaviour
{
    public RectTransform l;
    public RectTransform r;
    public RectTransform u;
    public RectTransform d;

    public RectTransform canvas;
    public RectTransform mainTransform;

    // Start is called before the first frame update
    public void Start()
    {
        l.sizeDelta = r.sizeDelta = new Vector2((canvas.sizeDelta.x - mainTransform.sizeDelta.x) / 2, 0);
        d.sizeDelta = u.sizeDelta = new Vector2(0, (canvas.sizeDelta.y - mainTransform.sizeDelta.y) / 2);
    }
}
