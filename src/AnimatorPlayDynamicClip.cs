/*
 * On entering an animator state, plays the clip named clipName from the animator object's
 * DynamicClipLink.
 */
using System.Linq;
using UnityEngine;

public class AnimatorPlayDynamicClip : StateMachineBehaviour
{
    public string clipName;
    override public void
    OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The link is cached after the first successful lookup; while none is found, each entry
        // repeats the search.
        if (link == null)
        {
            link = animator.GetComponent<DynamicClipLink>();
        }
        if (link != null)
        {
            // First throws if no clip has that name; with duplicate names, the earliest in clips
            // plays.
            DynamicClip clip = link.clips.First(c => c.name == clipName);
            clip.Play();
        }
    }

    DynamicClipLink link;
}
