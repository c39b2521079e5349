/*
 * Keeps at most one quiz under itself, replacing the first child, whose destruction is deferred,
 * with the new prefab instance.
 */
using UnityEngine;

public class AIQSGEng_QuizMgr : MonoBehaviour
{
    public AIQSGEng main;

    public void QuizLoad(object args)
    {
        if (transform.childCount > 0)
        {
            Destroy(transform.GetChild(0).gameObject);
        }
        Instantiate(((AIQSGEng_Event.ArgsEx_GameObject)args).gameObject, transform);
    }
}
