/*
 * Serializable record of tutorial progress holding a state per guide id, named integer arguments
 * and a finished flag; a new instance starts with both maps empty and finished false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren.Guide
{
    [System.Serializable]
    public class TutorialData
    {
        public Dictionary<GuideIDEnum, GuideState> guides;
        public Dictionary<string, int> args;
        public bool finished;

        public TutorialData()
        {
            guides = new Dictionary<GuideIDEnum, GuideState>();
            args = new Dictionary<string, int>();
            finished = false;
        }
    }

}
