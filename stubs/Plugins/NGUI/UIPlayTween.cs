// Stand-in for NGUI's UIPlayTween: plays the tweens of its target (the tween group's ones) and calls onFinished when the last one ends.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
    public GameObject tweenTarget;
    public int tweenGroup = 0;
    public bool includeChildren = false;
    public bool resetOnPlay = false;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    int mActive = 0;

    /// <summary>
    /// Plays every tween of the group on the target (and its children if asked), forward or reverse.
    /// </summary>
    public void Play(bool forward)
    {
        GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
        UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
        mActive = 0;
        for (int i = 0; i < tweens.Length; ++i)
        {
            UITweener tw = tweens[i];
            if (tw.tweenGroup != tweenGroup)
            {
                continue;
            }
            ++mActive;
            if (resetOnPlay)
            {
                tw.tweenFactor = forward ? 0f : 1f;
                tw.ResetToBeginning();
            }
            EventDelegate.Add(tw.onFinished, OnFinished, true);
            tw.Play(forward);
        }
    }

    void OnFinished()
    {
        if (--mActive == 0)
        {
            EventDelegate.Execute(onFinished);
        }
    }
}
