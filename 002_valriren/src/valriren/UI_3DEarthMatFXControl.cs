/*
 * Copies power, fxArgs and idleAmount into matBg's shader properties whenever OnAnimatorMove runs,
 * so animating these fields animates the material.
 */
using UnityEngine;

namespace valriren
{
public class UI_3DEarthMatFXControl : MonoBehaviour
{
    public Material matBg;
    public float idleAmount;

    public float power = 1.0f;
    public Vector4 fxArgs = new Vector4(0f, 0f, 0f, 0f);

    void OnAnimatorMove()
    {
        matBg.SetFloat("_Power", power);
        matBg.SetVector("_FxArgs", fxArgs);
        matBg.SetFloat("_IdleAmount", idleAmount);
    }
}
}
