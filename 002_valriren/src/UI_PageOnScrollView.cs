/*
 * Controls an indicator sprite for a scroll view. After each drag ends, it changes the sprite's
 * rotation depending on whether the vertical scroll bar has reached the end of its range. ShowPage
 * hides the sprite and shows it again half a second later. Awake subscribes to the scroll view's
 * drag-finished notification and OnDestroy removes it.
 */
using System;
using System.Collections;
using UnityEngine;

public class UI_PageOnScrollView : MonoBehaviour
{
    public UISprite m_sprite;
    public UIScrollView m_scrollView;

    private void Awake()
    {
        if (this.m_scrollView)
        {
            UIScrollView mScrollView = this.m_scrollView;
            // Delegate.Combine appends this handler, so other subscribers to onDragFinished keep
            // receiving the notification.
            mScrollView.onDragFinished = (UIScrollView.OnDragNotification) Delegate.Combine(mScrollView.onDragFinished, new UIScrollView.OnDragNotification(this.onDragFinished));
        }
        if (this.m_sprite)
        {
            this.m_sprite.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (this.m_scrollView)
        {
            UIScrollView mScrollView = this.m_scrollView;
            mScrollView.onDragFinished = (UIScrollView.OnDragNotification) Delegate.Remove(mScrollView.onDragFinished, new UIScrollView.OnDragNotification(this.onDragFinished));
        }
    }

    /// <summary>
    /// Hides the sprite, waits 0.5 seconds of scaled time, then shows it.
    /// </summary>
    private IEnumerator Show()
    {
        this.m_sprite.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        this.m_sprite.gameObject.SetActive(true);
    }

    private void onDragFinished()
    {
        if ((this.m_sprite != null) && ((this.m_scrollView != null) && (this.m_scrollView.verticalScrollBar != null)))
        {
            Quaternion localRotation = this.m_sprite.transform.localRotation;
            // A scroll bar value of 1 or more, meaning scrolled to the end, selects the alternate
            // rotation. Any lower value puts the z component back to 0.
            if (this.m_scrollView.verticalScrollBar.value >= 1f)
            {
                localRotation.z = 180f;
            }
            else
            {
                localRotation.z = 0f;
            }
            this.m_sprite.transform.localRotation = localRotation;
        }
    }

    public void ShowPage()
    {
        // Unity cannot start a coroutine on an inactive object, so the call is skipped unless the
        // component is enabled and active in the hierarchy.
        if ((((this.m_sprite != null) && base.enabled) && base.gameObject.activeInHierarchy))
        {
            // Stopping by name before starting means repeated ShowPage calls restart the
            // half-second wait instead of running several waits at once.
            base.StopCoroutine("Show");
            base.StartCoroutine("Show");
        }
    }
}
