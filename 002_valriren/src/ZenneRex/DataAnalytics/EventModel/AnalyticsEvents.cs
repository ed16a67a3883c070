using System;
using System.Collections.Generic;
using UnityEngine;
using ZenneRex.EasyJson;

namespace ZenneRex.DataAnalytics.EventModel
{
    /// <summary>
    /// A press on one of the buttons that the game reports.
    /// </summary>
    public class ButtonClickEvent : AnalyticsEvent
    {
        public enum Category
        {
            ShowPausePannel,
            HidePausePannel,
            MoveToBase,
            SkipDialog,
            ShowUnitAndSkill,
            ShowHandBook,
            HideHandBook,
            ShowLevelSelect,
        }

        public ButtonClickEvent()
            : base(AnalyticsEventType.ButtonClick, AnalyticsEventLevel.Normal)
        {
        }

        public void Collect(Category category)
        {
            Commit(category.ToString(), null);
        }
    }

    /// <summary>
    /// A touch on one object of the map: a tap on a unit or a long press on a building.
    /// </summary>
    public class CommonTouchEvent : AnalyticsEvent
    {
        public enum Category
        {
            STouch,
            LongPress,
        }

        public CommonTouchEvent()
            : base(AnalyticsEventType.CommonTouch, AnalyticsEventLevel.Verbose)
        {
        }

        public void Collect(Category category, Component target)
        {
            Commit(category.ToString(), writer =>
            {
                writer.WriteName("Target");
                writer.WriteValue(target.name);
                Vector3 position = target.transform.position;
                writer.WriteName("X");
                writer.WriteValue(position.x);
                writer.WriteName("Y");
                writer.WriteValue(position.y);
            });
        }
    }

    /// <summary>
    /// An order given to the selected units; ignored is true when the game did not carry it out.
    /// </summary>
    public class TeamTouchEvent : AnalyticsEvent
    {
        public enum Category
        {
            Select,
            FocusFire,
            AttackMove,
            ForceMove,
        }

        public TeamTouchEvent()
            : base(AnalyticsEventType.TeamTouch, AnalyticsEventLevel.Verbose)
        {
        }

        public void Collect(Category category, IEnumerable<Component> units, bool ignored)
        {
            Commit(category.ToString(), writer =>
            {
                writer.WriteName("Units");
                writer.WriteArrayStart();
                foreach (Component unit in units)
                {
                    writer.WriteValue(unit.name);
                }
                writer.WriteArrayEnd();
                writer.WriteName("Ignored");
                writer.WriteValue(ignored);
            });
        }
    }

    /// <summary>
    /// A move (swipe length) or zoom (zoom factor) of the map camera.
    /// </summary>
    public class CameraControlEvent : AnalyticsEvent
    {
        public enum Category
        {
            Move,
            Zoom,
        }

        public CameraControlEvent()
            : base(AnalyticsEventType.CameraControl, AnalyticsEventLevel.Verbose)
        {
        }

        public void Collect(Category category, float value)
        {
            Commit(category.ToString(), writer =>
            {
                writer.WriteName("Value");
                writer.WriteValue(value);
            });
        }
    }

    /// <summary>
    /// A player skill used in battle, by its id.
    /// </summary>
    public class PlayerSkillUseEvent : AnalyticsEvent
    {
        public PlayerSkillUseEvent()
            : base(AnalyticsEventType.PlayerSkillUse, AnalyticsEventLevel.Important)
        {
        }

        public void Collect(Enum skill)
        {
            Commit(skill.ToString(), null);
        }
    }
}
