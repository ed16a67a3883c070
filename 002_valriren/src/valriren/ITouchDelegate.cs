/*
 * Touch receiver contract: one handler per gesture event, each taking a NetGesture and returning a
 * bool, plus disabled().
 */
using UnityEngine;

namespace valriren
{
    public interface ITouchDelegate
    {
        /// <summary>
        /// None of the nineteen members has a body here, so an implementing class must define every
        /// handler, even one it only stubs.
        /// </summary>
        bool On_SimpleTap(NetGesture gesture);
        bool On_DoubleTap(NetGesture gesture);
        bool On_LongTapStart(NetGesture gesture);
        bool On_LongTapEnd(NetGesture gesture);
        bool On_TouchDown2Fingers(NetGesture gesture);
        bool On_TouchUp2Fingers(NetGesture gesture);
        bool On_SwipeStart(NetGesture gesture);
        bool On_Swipe(NetGesture gesture);
        bool On_SwipeEnd(NetGesture gesture);
        bool On_TouchDown(NetGesture gesture);
        bool On_TouchUp(NetGesture gesture);
        bool On_TouchStart(NetGesture gesture);
        bool On_SimpleTap2Fingers(NetGesture gesture);
        bool On_PinchIn(NetGesture gesture);
        bool On_PinchOut(NetGesture gesture);
        bool On_SwipeStart2Fingers(NetGesture gesture);
        bool On_Swipe2Fingers(NetGesture gesture);
        bool On_SwipeEnd2Fingers(NetGesture gesture);

        /// <summary>
        /// disabled() takes no gesture, unlike the eighteen handlers above it.
        /// </summary>
        bool disabled();
    }
} // namespace valriren
