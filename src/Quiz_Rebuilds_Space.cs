/*
 * Holds the animator and the two sprites whose alpha Quiz_Rebuilds crossfades as its countdown
 * runs.
 */
using UnityEngine;

public class Quiz_Rebuilds_Space : MonoBehaviour
{
    public Animator ani;

    public SpriteRenderer img_cry;
    public SpriteRenderer img_light;
}
