/*
 * A timed sequence driven by the background's Quiz_Rebuilds_Space animator. Start links two
 * Ani_End behaviours and triggers "show". When that animation ends, the countdown starts and
 * splashes are shown in turn, each for splashDelay seconds with the countdown paused. After the
 * last splash, the "finish" animation runs, then finishEvent, then the object is destroyed. If the
 * countdown reaches zero, failEvent runs instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quiz_Rebuilds : MonoBehaviour
{
    #region Fields

    public AIQSGEng_SpaceLink backGround;
    public GameObject start;
    public Text txt_time;
    public Animator ani_txt_time;
    public GameObject[] splashes;
    public float totalTime;
    public float splashDelay;
    public AIQSGEng_Event failEvent;
    public AIQSGEng_Event finishEvent;

    int splashIndex;

    float time;

    float splashTime;

    bool is_time;
    bool is_splash;

    #endregion

    #region Methods

    public void AniShowEnd()
    {
        time = totalTime;
        SplashNext();
        // The countdown is not running yet; it starts only when the first splash ends.
        start.SetActive(true);
    }

    public void Finish()
    {
        is_time = false;
        // finishEvent runs later, from AniFinishEnd, when this animation ends.
        backGround.instance.GetComponent<Quiz_Rebuilds_Space>().ani.SetTrigger("finish");
    }

    public void AniFinishEnd()
    {
        finishEvent.Run();
        Destroy(gameObject);
    }

    public void SplashNext()
    {
        // The countdown pauses while a splash is shown. It is not reset, so one total time covers
        // all splashes.
        is_time = false;
        splashes[splashIndex].SetActive(true);
        is_splash = true;
    }

    #endregion

    #region Unity Methods

    void Awake()
    {
        splashIndex = 0;
        is_time = false;
        is_splash = false;
    }

    void Start()
    {
        // The animator needs at least two Ani_End behaviours: index 0 ends "show" and index 1 ends
        // "finish".
        backGround.instance.GetComponent<Quiz_Rebuilds_Space>().ani.GetBehaviours<Ani_End>()[0].OnAniEnd = AniShowEnd;
        backGround.instance.GetComponent<Quiz_Rebuilds_Space>().ani.GetBehaviours<Ani_End>()[1].OnAniEnd = AniFinishEnd;

        backGround.instance.GetComponent<Quiz_Rebuilds_Space>().ani.SetTrigger("show");
    }

    void Update()
    {
        if (is_splash)
        {
            splashTime += Time.deltaTime;

            if(splashTime >= splashDelay)
            {
                is_splash = false;
                splashTime = 0;
                splashes[splashIndex].SetActive(false);
                // Moving past the last splash ends the sequence instead of resuming the countdown.
                splashIndex++;
                if (splashIndex >= splashes.Length)
                {
                    Finish();
                }
                else
                {
                    is_time = true;
                }
            }
        }

        if (is_time)
        {
            time -= Time.deltaTime;
            // The two images crossfade. With time 30 of a totalTime of 60, both are at 0.5, and as
            // time falls the cry image becomes opaque.
            backGround.instance.GetComponent<Quiz_Rebuilds_Space>().img_cry.color = new Color(1, 1, 1, 1 - time / totalTime);
            backGround.instance.GetComponent<Quiz_Rebuilds_Space>().img_light.color = new Color(1, 1, 1, time / totalTime);

            if(time <= 10.0f)
            {
                // Nothing here resets alert, so it stays on once set.
                ani_txt_time.SetBool("alert", true);
            }

            if (time <= 0)
            {
                is_time = false;
                // Destroy is deferred to the end of the frame, so the text below still updates and
                // shows "00.0".
                time = 0;
                failEvent.Run();
                Destroy(gameObject);
            }

            // For example, 7.46 displays as "07.5".
            txt_time.text = time.ToString("00.0");
        }
    }

    #endregion
}
