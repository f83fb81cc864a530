/*
 * Sends OnDidApplyAnimationProperties to this object's components every LateUpdate, and switches
 * itself off in Start if the object has neither an Animation nor an Animator.
 */
using UnityEngine;

public class FixAnimationProperties : MonoBehaviour
{
    void Start()
    {
        bool has_ani =
            GetComponent<Animation>() != null ||
            GetComponent<Animator>() != null;

        if (!has_ani)
        {
            enabled = false;
        }
    }

    void LateUpdate()
    {
        SendMessage("OnDidApplyAnimationProperties", SendMessageOptions.DontRequireReceiver);
    }
}
