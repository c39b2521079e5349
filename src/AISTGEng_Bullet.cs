/*
 * Moves a bullet each frame by its velocity, acceleration, spin and growth, and retires it through
 * Exit when it shrinks below 0.2 on either axis or outlives lifeTime. Exit turns off its collider
 * and stops it, then the sprite fades at exitSpeed alpha per second before the object is
 * destroyed; stable bullets ignore Exit.
 */
using UnityEngine;
using UnityEngine.UI;
public class AISTGEng_Bullet : MonoBehaviour
{
    public SpriteRenderer img;
    public Collider2D hitPoint;
    public float exitSpeed;
    public Vector2 speed;
    public Vector2 acc;
    public float rotationSpeed;
    public Vector2 scaleSpeed;
    public float lifeTime;
    public int damage;
    public bool is_stable;
    public bool speedLockToRotationY;

    private float time;
    private bool is_exit;

    public void Exit()
    {
        if (is_stable)
            return;
        if (hitPoint != null)
            hitPoint.enabled = false;
        speed = new Vector2(0, 0);
        is_exit = true;
    }

    private void Awake()
    {
        time = 0;
        is_exit = false;
    }

    private void Update()
    {
        speed += acc * Time.deltaTime;
        // Locked bullets travel along their own up axis at speed.y, so their rotation sets the
        // heading.
        if (speedLockToRotationY)
            transform.position += transform.up * speed.y * Time.deltaTime;
        else
            transform.position += (Vector3)speed * Time.deltaTime;
        transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);
        transform.localScale += (Vector3)scaleSpeed * Time.deltaTime;
        if (transform.localScale.x < 0.2f || transform.localScale.y < 0.2f)
            Exit();
        time += Time.deltaTime;
        if (time >= lifeTime)
            Exit();
        if (is_exit) {
            if (img != null) {
                // e.g. exitSpeed 2 fades a fully opaque sprite in 0.5 s.
                img.color -= new Color(0, 0, 0, exitSpeed * Time.deltaTime);
                if (img.color.a <= 0)
                    Destroy(gameObject);
            }
            else {
                Destroy(gameObject);
            }
        }
    }
}
