/*
 * Routes EasyTouch gestures to IEasyToucher targets registered in the scene. On enable it
 * subscribes its private wrapper methods to the static EasyTouch events. Each wrapper calls
 * Dispatch with its event type. Dispatch looks up the targets for that type, walks them by
 * priority and stops at the first one whose handler returns true. Targets join and leave through
 * addTarget and removeTarget; while a dispatch runs, these calls are queued in m_DispatcherChanges
 * and applied once it ends, so the lists never change under an active foreach. The live instance
 * is exposed through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace valriren
{
    public class UI_EasyTouchDelegate : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so Instance is null before the first Awake and
        /// after destruction; a later instance's Awake overwrites it.
        /// </summary>
        static UI_EasyTouchDelegate mInstance = null;
        public static UI_EasyTouchDelegate Instance
        {
            get { return mInstance; }
        }

        bool mTouchEnabled = false;
        /// <summary>
        /// Always updates the local flag, and also switches EasyTouch itself on or off when an
        /// EasyTouch instance exists; before that only the flag changes, which Dispatch still
        /// checks.
        /// </summary>
        public bool TouchEnabled
        {
            set
            {
                if (EasyTouch.instance)
                {
                    EasyTouch.SetEnabled(value);
                }
                mTouchEnabled = value;
            }
            get
            {
                return mTouchEnabled;
            }
        }

        void Awake()
        {
            mInstance = this;
            // Every Awake forces touch on, both locally and in EasyTouch when it exists.
            TouchEnabled = true;
        }

        void Start()
        {

        }

        /// <summary>
        /// Subscription follows the enabled state: OnEnable adds the wrappers to the static events
        /// and OnDisable removes them, so a disabled delegate receives nothing. Removing with a new
        /// delegate object works because delegates compare equal by target and method.
        /// </summary>
        void OnEnable()
        {
            RegisterEasyTouch();
        }

        void OnDisable()
        {
            UnregisterEasyTouch();
        }

        void OnDestroy()
        {
            // Drops every registered target and releases the static instance, so Instance returns
            // null afterwards.
            dispatcher.Clear();
            mInstance = null;
        }

        /// <summary>
        /// Feedback for input that arrives while TouchEnabled is false: only a simple tap reacts,
        /// showing the none arrow type at the tap position; other types are ignored.
        /// </summary>
        void TouchNoRespond(Gesture gesture, EasyTouch.EventName type)
        {
            if (type == EasyTouch.EventName.On_SimpleTap)
            {
                MouseArrow.show(MouseArrowType.none, gesture.position);
            }
        }

        /// <summary>
        /// Event type to targets grouped by priority. SortedList keeps the priority keys in
        /// ascending enum order, which is the order Dispatch visits them.
        /// </summary>
        Dictionary<EasyTouch.EventName, SortedList<TouchPriority, List<IEasyToucher>>> dispatcher = new Dictionary<EasyTouch.EventName, SortedList<TouchPriority, List<IEasyToucher>>>();

        /// <summary>
        /// True only while Dispatch enumerates the lists; addTarget and removeTarget check it to
        /// choose between changing the lists now and queuing an EventHandler.
        /// </summary>
        bool m_dispatching = false;
        List<EventHandler> m_DispatcherChanges = new List<EventHandler>();
        /// <summary>
        /// One queued add or remove request; isAdding picks the direction, and for removals a None
        /// type means remove the target from all types and priorities.
        /// </summary>
        class EventHandler
        {
            public IEasyToucher target;
            public EasyTouch.EventName type;
            public TouchPriority priority;
            public bool isAdding;

            public EventHandler(bool isAdding)
            {
                this.isAdding = isAdding;
            }
        }

        public void addTarget(IEasyToucher target, EasyTouch.EventName type, TouchPriority priority = TouchPriority.Default)
        {
            // Queued during dispatch, because adding to a List that an outer foreach is
            // enumerating would throw InvalidOperationException.
            if (m_dispatching)
            {
                var handler = new EventHandler(true);
                handler.target = target;
                handler.type = type;
                handler.priority = priority;
                m_DispatcherChanges.Add(handler);
            }
            else
            {
                _RegisterEasyTouchTarget(target, type, priority);
            }
        }

        /// <summary>
        /// Creates the per-type SortedList and the per-priority List on first use, then adds the
        /// target once; repeating the same type and priority keeps a single entry, though one
        /// target may still sit under several priorities of a type.
        /// </summary>
        void _RegisterEasyTouchTarget(IEasyToucher target, EasyTouch.EventName type, TouchPriority priority)
        {
            if (!dispatcher.ContainsKey(type))
            {
                var list = new SortedList<TouchPriority, List<IEasyToucher>>();
                dispatcher.Add(type, list);
            }
            if (!dispatcher[type].ContainsKey(priority))
            {
                var list = new List<IEasyToucher>();
                dispatcher[type].Add(priority, list);
            }
            if (!dispatcher[type][priority].Contains(target))
            {
                dispatcher[type][priority].Add(target);
            }
        }

        /// <summary>
        /// Removes one registration, deferred the same way as addTarget; the priority must match
        /// the one used when adding, or nothing is removed.
        /// </summary>
        public void removeTarget(IEasyToucher target, EasyTouch.EventName type, TouchPriority priority)
        {
            if (m_dispatching)
            {
                var handler = new EventHandler(false);
                handler.target = target;
                handler.type = type;
                handler.priority = priority;
                m_DispatcherChanges.Add(handler);
            }
            else
            {
                _UnregisterEasyTouchTarget(target, type, priority);
            }
        }

        void _UnregisterEasyTouchTarget(IEasyToucher target, EasyTouch.EventName type, TouchPriority priority)
        {
            // A missing type, priority or target is a no-op; emptied lists and priority keys stay
            // in place.
            if (!dispatcher.ContainsKey(type)) return;
            if (!dispatcher[type].ContainsKey(priority)) return;
            if (dispatcher[type][priority].Contains(target))
            {
                dispatcher[type][priority].Remove(target);
            }
        }

        /// <summary>
        /// Removes the target from every event type and priority.
        /// </summary>
        public void removeTarget(IEasyToucher target)
        {
            if (m_dispatching)
            {
                // Only target is set; type and priority keep their default values, and
                // applyDispatcherChanges takes the remove-everywhere path when the type is None.
                var handler = new EventHandler(false);
                handler.target = target;
                m_DispatcherChanges.Add(handler);
            }
            else
            {
                _UnregisterEasyTouchTarget(target);
            }
        }

        /// <summary>
        /// Only the inner Lists change here, not the Dictionary or SortedList being enumerated, so
        /// removing inside these loops does not break them.
        /// </summary>
        void _UnregisterEasyTouchTarget(IEasyToucher target)
        {
            foreach (var item in dispatcher)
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
        /// Replays queued requests in the order they were made, so an add followed by a remove of
        /// the same target leaves it removed; it calls the private methods directly, bypassing the
        /// queue.
        /// </summary>
        void applyDispatcherChanges()
        {
            foreach (var item in m_DispatcherChanges)
            {
                if (item.isAdding)
                {
                    // Queued adds with a null target or a None type are dropped.
                    if (item.target != null
                    && item.type != EasyTouch.EventName.None)
                    {
                        _RegisterEasyTouchTarget(item.target, item.type, item.priority);
                    }
                }
                else
                {
                    if (item.target != null)
                    {
                        if (item.type != EasyTouch.EventName.None)
                        {
                            _UnregisterEasyTouchTarget(item.target, item.type, item.priority);
                        }
                        else
                        {
                            _UnregisterEasyTouchTarget(item.target);
                        }
                    }
                }
            }
            // Clearing afterwards keeps each request from being applied twice.
            m_DispatcherChanges.Clear();
        }

        /// <summary>
        /// Entry point for every wrapper. Returns early, without touching m_dispatching, when touch
        /// is disabled, when no target was ever registered for this type, or while
        /// GameMgr.gameState is Dialog.
        /// </summary>
        private void Dispatch(Gesture gesture, EasyTouch.EventName type)
        {
            bool respond = false;
            if (!TouchEnabled)
            {
                TouchNoRespond(gesture, type);
                return;
            }
            if (!dispatcher.ContainsKey(type)) return;

            if (GameMgr.gameState == GameState.Dialog)
            {
                return;
            }

            m_dispatching = true;
            // Levels run in ascending key order and targets within a level in registration order.
            // Example: for On_SimpleTap with a lower level holding [x, y] and a higher level
            // holding [z], if x is disabled and y returns true, z is never called.
            foreach (var item_value in dispatcher[type])
            {
                bool needClear = false;
                foreach (var item in item_value.Value)
                {
                    // Null entries are only marked here and purged after this level's loop, since
                    // removing them inside the foreach would break the enumeration.
                    if (item == null)
                    {
                        needClear = true;
                        continue;
                    }
                    // Disabled targets are skipped but kept, so they receive events again once
                    // re-enabled.
                    if (item.disabled())
                    {
                        continue;
                    }
                    // True means the event was consumed: it ends this level and, through respond,
                    // every later level.
                    if (OnTouch(gesture, type, item))
                    {
                        respond = true;
                        break;
                    }
                }
                if (needClear)
                {
                    item_value.Value.RemoveAll(item => item == null);
                }
                if (respond)
                {
                    break;
                }
            }

            // Once the flag drops, new calls change the lists directly; the requests queued during
            // this dispatch are then applied in order.
            m_dispatching = false;
            applyDispatcherChanges();
        }



        /// <summary>
        /// Maps the event type to the matching IEasyToucher method and returns its consumed flag.
        /// </summary>
        private bool OnTouch(Gesture gesture, EasyTouch.EventName type, IEasyToucher t)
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
                case EasyTouch.EventName.On_LongTap:
                    return t.On_LongTap(gesture);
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
                case EasyTouch.EventName.On_DragStart:
                    return t.On_DragStart(gesture);
                case EasyTouch.EventName.On_Drag:
                    return t.On_Drag(gesture);
                case EasyTouch.EventName.On_DragEnd:
                    return t.On_DragEnd(gesture);
                case EasyTouch.EventName.On_TouchStart2Fingers:
                    return t.On_TouchStart2Fingers(gesture);
                // Types without a case, such as None, are logged and count as not consumed, so
                // Dispatch moves on to the next target.
                default:
                    UniLog.Log("Easy Touch Event [ " + type + " ] Not Set In onTouch");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Each wrapper below only tags the gesture with its event type and hands it to Dispatch.
        /// </summary>
        private void On_PinchIn(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_PinchIn);
        }


        private void On_PinchOut(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_PinchOut);
        }

        private void On_TouchStart(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchStart);
        }

        private void On_SwipeStart(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SwipeStart);
        }

        private void On_Swipe(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_Swipe);
        }

        private void On_SwipeEnd(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SwipeEnd);
        }

        private void On_TouchUp2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchUp2Fingers);
        }

        private void On_TouchDown2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchDown2Fingers);
        }

        private void On_SimpleTap2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SimpleTap2Fingers);
        }

        private void On_LongTapStart(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_LongTapStart);
        }

        private void On_LongTapEnd(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_LongTapEnd);
        }

        private void On_LongTap(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_LongTap);
        }

        private void On_SimpleTap(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SimpleTap);
        }


        private void On_DoubleTap(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_DoubleTap);
        }


        private void On_TouchDown(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchDown);
        }

        private void On_TouchUp(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchUp);
        }

        private void On_SwipeStart2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SwipeStart2Fingers);
        }

        private void On_Swipe2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_Swipe2Fingers);
        }

        private void On_SwipeEnd2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_SwipeEnd2Fingers);
        }

        private void On_DragStart(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_DragStart);
        }

        private void On_Drag(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_Drag);
        }

        private void On_DragEnd(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_DragEnd);
        }

        private void On_TouchStart2Fingers(Gesture gesture)
        {
            Dispatch(gesture, EasyTouch.EventName.On_TouchStart2Fingers);
        }

        /// <summary>
        /// Must mirror RegisterEasyTouch one for one; a subscription left out here would keep
        /// calling this object after it is disabled.
        /// </summary>
        void UnregisterEasyTouch()
        {
            // Unsubscribe to the event
            EasyTouch.On_TouchDown -= new EasyTouch.TouchDownHandler(On_TouchDown);
            EasyTouch.On_SimpleTap -= new EasyTouch.SimpleTapHandler(On_SimpleTap);
            EasyTouch.On_DoubleTap -= new EasyTouch.DoubleTapHandler(On_DoubleTap);
            EasyTouch.On_SwipeStart -= new EasyTouch.SwipeStartHandler(On_SwipeStart);
            EasyTouch.On_Swipe -= new EasyTouch.SwipeHandler(On_Swipe);
            EasyTouch.On_SwipeEnd -= new EasyTouch.SwipeEndHandler(On_SwipeEnd);
            EasyTouch.On_SwipeStart2Fingers -= new EasyTouch.SwipeStart2FingersHandler(On_SwipeStart2Fingers);
            EasyTouch.On_Swipe2Fingers -= new EasyTouch.Swipe2FingersHandler(On_Swipe2Fingers);
            EasyTouch.On_SwipeEnd2Fingers -= new EasyTouch.SwipeEnd2FingersHandler(On_SwipeEnd2Fingers);
            EasyTouch.On_PinchOut -= new EasyTouch.PinchOutHandler(On_PinchOut);
            EasyTouch.On_PinchIn -= new EasyTouch.PinchInHandler(On_PinchIn);
            EasyTouch.On_LongTapStart -= new EasyTouch.LongTapStartHandler(On_LongTapStart);
            EasyTouch.On_LongTapEnd -= new EasyTouch.LongTapEndHandler(On_LongTapEnd);
            EasyTouch.On_LongTap -= new EasyTouch.LongTapHandler(On_LongTap);
            EasyTouch.On_TouchUp -= new EasyTouch.TouchUpHandler(On_TouchUp);
            EasyTouch.On_DragStart -= new EasyTouch.DragStartHandler(On_DragStart);
            EasyTouch.On_Drag -= new EasyTouch.DragHandler(On_Drag);
            EasyTouch.On_DragEnd -= new EasyTouch.DragEndHandler(On_DragEnd);
            EasyTouch.On_TouchStart2Fingers -= new EasyTouch.TouchStart2FingersHandler(On_TouchStart2Fingers);
            EasyTouch.On_TouchDown2Fingers -= new EasyTouch.TouchDown2FingersHandler(On_TouchDown2Fingers);
            EasyTouch.On_TouchUp2Fingers -= new EasyTouch.TouchUp2FingersHandler(On_TouchUp2Fingers);
        }

        /// <summary>
        /// Adds one subscription per listed event on each OnEnable; the static events keep a
        /// reference to this object until UnregisterEasyTouch runs.
        /// </summary>
        void RegisterEasyTouch()
        {
            EasyTouch.On_TouchDown += new EasyTouch.TouchDownHandler(On_TouchDown);
            EasyTouch.On_SimpleTap += new EasyTouch.SimpleTapHandler(On_SimpleTap);
            EasyTouch.On_DoubleTap += new EasyTouch.DoubleTapHandler(On_DoubleTap);
            EasyTouch.On_SwipeStart += new EasyTouch.SwipeStartHandler(On_SwipeStart);
            EasyTouch.On_Swipe += new EasyTouch.SwipeHandler(On_Swipe);
            EasyTouch.On_SwipeEnd += new EasyTouch.SwipeEndHandler(On_SwipeEnd);
            EasyTouch.On_SwipeStart2Fingers += new EasyTouch.SwipeStart2FingersHandler(On_SwipeStart2Fingers);
            EasyTouch.On_Swipe2Fingers += new EasyTouch.Swipe2FingersHandler(On_Swipe2Fingers);
            EasyTouch.On_SwipeEnd2Fingers += new EasyTouch.SwipeEnd2FingersHandler(On_SwipeEnd2Fingers);
            EasyTouch.On_PinchOut += new EasyTouch.PinchOutHandler(On_PinchOut);
            EasyTouch.On_PinchIn += new EasyTouch.PinchInHandler(On_PinchIn);
            EasyTouch.On_LongTapStart += new EasyTouch.LongTapStartHandler(On_LongTapStart);
            EasyTouch.On_LongTapEnd += new EasyTouch.LongTapEndHandler(On_LongTapEnd);
            EasyTouch.On_LongTap += new EasyTouch.LongTapHandler(On_LongTap);
            EasyTouch.On_TouchUp += new EasyTouch.TouchUpHandler(On_TouchUp);
            EasyTouch.On_DragStart += new EasyTouch.DragStartHandler(On_DragStart);
            EasyTouch.On_Drag += new EasyTouch.DragHandler(On_Drag);
            EasyTouch.On_DragEnd += new EasyTouch.DragEndHandler(On_DragEnd);
            EasyTouch.On_TouchStart2Fingers += new EasyTouch.TouchStart2FingersHandler(On_TouchStart2Fingers);
            EasyTouch.On_TouchDown2Fingers += new EasyTouch.TouchDown2FingersHandler(On_TouchDown2Fingers);
            EasyTouch.On_TouchUp2Fingers += new EasyTouch.TouchUp2FingersHandler(On_TouchUp2Fingers);
        }
    }
}
