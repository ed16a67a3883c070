/*
 * Pairs a UnitMorphState with a clip name that starts empty, not null.
 */
using System;
using ZenneRex;
using UnityEngine;
namespace valriren
{
    [Serializable]
    public class MorphConfig
    {
        public UnitMorphState state;
        public string clipName=string.Empty;
    }
}
