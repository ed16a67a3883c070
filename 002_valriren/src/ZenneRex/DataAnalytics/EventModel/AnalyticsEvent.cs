using System;
using System.Globalization;
using ZenneRex.EasyJson;

namespace ZenneRex.DataAnalytics.EventModel
{
    /// <summary>
    /// One kind of event that the game reports. Get gives an event only when its level is
    /// collected (see AnalyticsContext.EventLevel), so callers test for null. Collect on an event
    /// adds one record to the context's data cache:
    /// {"Event","Category","Time" (UTC),"Session","User"[,"Source"], then the event's own fields}.
    /// </summary>
    public abstract class AnalyticsEvent
    {
        public static readonly string TIME_FORMAT = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

        protected AnalyticsEvent(AnalyticsEventType type, AnalyticsEventLevel level)
        {
            Type = type;
            Level = level;
        }

        public AnalyticsEventType Type { get; private set; }

        public AnalyticsEventLevel Level { get; private set; }

        /// <summary>
        /// The context given to Get; recorded by name when set.
        /// </summary>
        public object Source { get; private set; }

        /// <summary>
        /// A new event of the type, or null when its level is not collected.
        /// </summary>
        public static AnalyticsEvent Get(AnalyticsEventType type, object context = null)
        {
            AnalyticsEvent analyticsEvent;
            switch (type)
            {
            case AnalyticsEventType.ButtonClick:
                analyticsEvent = new ButtonClickEvent();
                break;
            case AnalyticsEventType.CommonTouch:
                analyticsEvent = new CommonTouchEvent();
                break;
            case AnalyticsEventType.TeamTouch:
                analyticsEvent = new TeamTouchEvent();
                break;
            case AnalyticsEventType.CameraControl:
                analyticsEvent = new CameraControlEvent();
                break;
            case AnalyticsEventType.PlayerSkillUse:
                analyticsEvent = new PlayerSkillUseEvent();
                break;
            default:
                return null;
            }

            if (!AnalyticsContext.Instance.IsCollected(analyticsEvent.Level))
            {
                return null;
            }
            analyticsEvent.Source = context;
            return analyticsEvent;
        }

        /// <summary>
        /// Writes the record of one occurrence; writeData adds the event's own fields.
        /// </summary>
        protected void Commit(string category, Action<EasyJsonWriter> writeData)
        {
            AnalyticsContext context = AnalyticsContext.Instance;
            EasyJsonWriter writer = new EasyJsonWriter();
            writer.WriteObjectStart();
            writer.WriteName("Event");
            writer.WriteValue(Type.ToString());
            writer.WriteName("Category");
            writer.WriteValue(category);
            writer.WriteName("Time");
            writer.WriteValue(DateTime.UtcNow.ToString(TIME_FORMAT, CultureInfo.InvariantCulture));
            writer.WriteName("Session");
            writer.WriteValue(context.SessionId);
            writer.WriteName("User");
            writer.WriteValue(context.UserId);
            if (Source != null)
            {
                writer.WriteName("Source");
                writer.WriteValue(Source.ToString());
            }
            if (writeData != null)
            {
                writeData(writer);
            }
            writer.WriteObjectEnd();
            // Records are separated by line ends in the packages, so a record keeps none.
            context.DataCache.AddRecord(writer.ToString().Replace("\r", string.Empty).Replace("\n", string.Empty));
        }
    }
}
