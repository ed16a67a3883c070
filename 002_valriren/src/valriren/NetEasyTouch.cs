/*
 * Value record filled by UI_EasyTouchSender and unpacked by UI_EasyTouchReceiver: sender id, event
 * kind as an int, position, and a ray split into origin and direction.
 */
using UnityEngine;

namespace valriren {

public struct NetEasyTouch
{
    public int playerId;
    public int eventType;
    public Vector3 position;
    public Vector3 origin;
    public Vector3 direction;

    public override string ToString()
    {
        return string.Format("[NetEasyTouch]: PlayerId={0}, eventType={1}, position={2}, ray=({3}{4})",
            playerId, ((EasyTouch.EventName)eventType).ToString(), position, origin, direction);
    }
}
}
