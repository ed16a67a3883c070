/*
 * Delivers touch events received as NetEasyTouch values to ITouchDelegate targets tied to one
 * Player. Dispatch rebuilds a NetGesture from the message, then walks the targets for that event
 * type by ascending integer priority and stops at the first whose handler returns true. Priorities
 * are stored by their int value. While a dispatch runs, removing a target from all lists is
 * deferred to m_removeCache, and ClearRemoveCache applies it when the dispatch ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace valriren {

public class UI_EasyTouchReceiver
{
    private bool mTouchEnabled = true;
    private Player mPlayer;
    private Team mCurrent;
    private bool m_dispatching = false;
    /// <summary>
    /// Created on the first deferred removal; holds targets queued by removeTarget(target) while
    /// m_dispatching is true.
    /// </summary>
    private List<ITouchDelegate> m_removeCache;
    protected Dictionary<EasyTouch.EventName, SortedList<int, List<ITouchDelegate>>> mItems = new Dictionary<EasyTouch.EventName, SortedList<int, List<ITouchDelegate>>>();

    public UI_EasyTouchReceiver(Player p)
    {
        mPlayer = p;
    }

    public void OnStart()
    {
        InitTeamInScene();
    }

    public void OnDestroy()
    {
    }

    /// <summary>
    /// Called from OnStart; picks the player's default team only when a player is set.
    /// </summary>
    void InitTeamInScene()
    {
        if (mPlayer)
        {
            CurrentTeam = mPlayer.teamManager.defaultTeam;
        }
    }

    public Team CurrentTeam
    {
        get { return mCurrent; }
        set
        {
            if (mCurrent != value)
            {
                mCurrent = value;
            }
        }
    }

    public bool TouchEnabled
    {
        get { return mTouchEnabled; }
        set { mTouchEnabled = value; }
    }

    void TouchNoRespond(NetGesture gesture, EasyTouch.EventName type)
    {
        if (type == EasyTouch.EventName.On_SimpleTap)
        {
            MouseArrow.show(MouseArrowType.none, gesture.position);
        }
    }

    public void Dispatch(NetEasyTouch touch)
    {
        // The ray is rebuilt from the sender's origin and direction, so targets get the ray
        // computed from the sending side's camera.
        NetGesture gesture = new NetGesture(touch.position, new Ray(touch.origin, touch.direction));
        EasyTouch.EventName type = (EasyTouch.EventName)touch.eventType;
        // Returns with no dispatch when touch is disabled, when no target is registered for the
        // type, or in the Dialog game state.
        if (!TouchEnabled)
        {
            TouchNoRespond(gesture, type);
            return;
        }
        if (!mItems.ContainsKey(type)) return;

        if (GameMgr.gameState == GameState.Dialog)
        {
            return;
        }

        // Also resets m_dispatching and applies removals left from an earlier dispatch before the
        // flag is set again.
        ClearRemoveCache();
        m_dispatching = true;
        SortedList<int, List<ITouchDelegate>> items = mItems[type];
        foreach (var item_value in items)
        {
            List<ITouchDelegate> list = item_value.Value;
            bool clean = true;
            // Iterating a copy lets handlers change this list without breaking the loop; null
            // entries are purged from the real list after the level.
            foreach (var item in list.ToArray())
            {
                if (item == null)
                {
                    clean = false;
                    continue;
                }
                if (item.disabled())
                {
                    continue;
                }
                // A consumed event ends the dispatch at once; ClearRemoveCache must run on this
                // path too, or m_dispatching would stay true and later removals would only be
                // queued.
                if (OnTouch(gesture, type, item))
                {
                    ClearRemoveCache();
                    return;
                }
            }
            if (!clean)
            {
                list.RemoveAll(item => item == null);
            }
        }
        ClearRemoveCache();
    }

    public void addTarget(ITouchDelegate target, EasyTouch.EventName type, TouchPriority priority = TouchPriority.Default)
    {
        if (!mItems.ContainsKey(type))
        {
            var list = new SortedList<int, List<ITouchDelegate>>();
            mItems.Add(type, list);
        }
        // The enum is stored as its int value, so removeTarget(target, type, nPriority) must be
        // given that same int.
        int nPriority = (int)priority;
        if (!mItems[type].ContainsKey(nPriority))
        {
            var list = new List<ITouchDelegate>();
            mItems[type].Add(nPriority, list);
        }
        if (!mItems[type][nPriority].Contains(target))
        {
            mItems[type][nPriority].Add(target);
        }
    }

    /// <summary>
    /// Applies immediately, even during a dispatch; missing entries are ignored.
    /// </summary>
    public void removeTarget(ITouchDelegate target, EasyTouch.EventName type, int nPriority)
    {
        if (!mItems.ContainsKey(type)) return;
        if (!mItems[type].ContainsKey(nPriority)) return;
        if (mItems[type][nPriority].Contains(target))
        {
            mItems[type][nPriority].Remove(target);
        }
    }

    public void removeTarget(ITouchDelegate target)
    {
        // Null is ignored, so it is never queued.
        if (target == null) return;
        if (m_dispatching)
        {
            if (m_removeCache == null)
            {
                m_removeCache = new List<ITouchDelegate>();
            }
            m_removeCache.Add(target);
            return;
        }
        foreach (var item in mItems)
        {
            foreach (var item2 in item.Value)
            {
                if (item2.Value.Contains(target))
                {
                    item2.Value.Remove(target);
                }
            }
        }
    }

    /// <summary>
    /// The flag is reset before replaying the cache, so each removeTarget call removes at once
    /// instead of adding back to the list being enumerated.
    /// </summary>
    void ClearRemoveCache()
    {
        m_dispatching = false;
        if (m_removeCache == null) return;
        foreach (var item in m_removeCache)
        {
            removeTarget(item);
        }
        m_removeCache.Clear();
    }

    /// <summary>
    /// Covers fewer event types than UI_EasyTouchDelegate.OnTouch; any type without a case is
    /// logged and treated as not consumed.
    /// </summary>
    bool OnTouch(NetGesture gesture, EasyTouch.EventName type, ITouchDelegate t)
    {
        switch (type)
        {
            case EasyTouch.EventName.On_TouchUp2Fingers:
                return t.On_TouchUp2Fingers(gesture);
            case EasyTouch.EventName.On_TouchDown2Fingers:
                return t.On_TouchDown2Fingers(gesture);
            case EasyTouch.EventName.On_LongTapStart:
                return t.On_LongTapStart(gesture);
            case EasyTouch.EventName.On_LongTapEnd:
                return t.On_LongTapEnd(gesture);
            case EasyTouch.EventName.On_SimpleTap:
                return t.On_SimpleTap(gesture);
            case EasyTouch.EventName.On_DoubleTap:
                return t.On_DoubleTap(gesture);
            case EasyTouch.EventName.On_SwipeStart:
                return t.On_SwipeStart(gesture);
            case EasyTouch.EventName.On_Swipe:
                return t.On_Swipe(gesture);
            case EasyTouch.EventName.On_SwipeEnd:
                return t.On_SwipeEnd(gesture);
            case EasyTouch.EventName.On_SwipeStart2Fingers:
                return t.On_SwipeStart2Fingers(gesture);
            case EasyTouch.EventName.On_Swipe2Fingers:
                return t.On_Swipe2Fingers(gesture);
            case EasyTouch.EventName.On_SwipeEnd2Fingers:
                return t.On_SwipeEnd2Fingers(gesture);
            case EasyTouch.EventName.On_TouchDown:
                return t.On_TouchDown(gesture);
            case EasyTouch.EventName.On_TouchUp:
                return t.On_TouchUp(gesture);
            case EasyTouch.EventName.On_TouchStart:
                return t.On_TouchStart(gesture);
            case EasyTouch.EventName.On_SimpleTap2Fingers:
                return t.On_SimpleTap2Fingers(gesture);
            case EasyTouch.EventName.On_PinchOut:
                return t.On_PinchOut(gesture);
            case EasyTouch.EventName.On_PinchIn:
                return t.On_PinchIn(gesture);
            default:
                UniLog.Log("Easy Touch Event [ " + type + " ] Not Set In onTouch");
                break;
        }
        return false;
    }
}
}
