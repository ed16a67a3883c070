/*
 * Gesture data rebuilt from a NetEasyTouch: a position plus the sender's camera ray.
 */
using UnityEngine;

namespace valriren {

public class NetGesture
{
    public Vector3 position;
    public Ray ray;

    public NetGesture(Vector3 pos, Ray ray)
    {
        position = pos;
        this.ray = ray;
    }
}
}
