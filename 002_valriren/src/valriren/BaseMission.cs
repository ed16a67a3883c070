/*
 * Base for the missions MissionControl collects: by default a mission reports neither done nor
 * failed, AsFail picks the fail set, and group sets its group key.
 */
using UnityEngine;

namespace valriren
{
    public class BaseMission : MonoBehaviour
    {
        public bool AsFail;
        public int group;

        public virtual bool IsComplete()
        {
            return false;
        }

        public virtual bool IsFail()
        {
            return false;
        }

        public virtual string text()
        {
            return string.Empty;
        }
    }
}
