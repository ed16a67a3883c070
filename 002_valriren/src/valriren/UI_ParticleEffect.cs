/*
 * A ParticleEffect for UI use, built with NeedSync switched off.
 */
using UnityEngine;

namespace valriren
{
    public class UI_ParticleEffect : ParticleEffect
    {
        public UI_ParticleEffect()
        {
            NeedSync = false;
        }
    }
}
