/*
 * Static UI mode settings: a new/old UX flag with a change notification, a tap-force-move flag,
 * and a team-leader mode. The team-leader mode is worked out lazily from the scene and cached
 * until Reset.
 */
namespace valriren
{
    using valriren.UI;
    using System;
    using UnityEngine;

    public static class UI_Mode
    {
        private static bool mUXModeNew = true;
        /// <summary>
        /// An empty default delegate lets ChangeUxMode invoke it when nothing has subscribed.
        /// </summary>
        public static Action<bool> OnUxModeChanged = delegate (bool a) {
        };
        /// <summary>
        /// Cache for TeamLeaderMode: -1 not yet computed, 0 false, 1 true.
        /// </summary>
        private static int mTeamLeaderMode = -1;

        public static bool IsNew
        {
            get
            {
                return mUXModeNew;
            }
            set
            {
                mUXModeNew = value;
            }
        }

        /// <summary>
        /// Notifies subscribers even when the value is unchanged; setting IsNew directly sends no
        /// notification.
        /// </summary>
        public static void ChangeUxMode(bool bNew)
        {
            IsNew = bNew;
            OnUxModeChanged(bNew);
        }

        public static bool TapForceMove { get; set; }

        /// <summary>
        /// Clears the cache so the next TeamLeaderMode read searches the scene again.
        /// </summary>
        public static void Reset()
        {
            mTeamLeaderMode = -1;
        }

        public static bool TeamLeaderMode
        {
            get
            {
                if (mTeamLeaderMode == -1)
                {
                    // Runs once per Reset. FindObjectOfType returns only active objects, so an
                    // inactive UI_TeamPutInManager reads as false until the next Reset.
                    UI_TeamPutInManager manager = UnityEngine.Object.FindObjectOfType<UI_TeamPutInManager>();
                    if (manager)
                    {
                        mTeamLeaderMode = 1;
                    }
                    else
                    {
                        mTeamLeaderMode = 0;
                    }
                }
                return (mTeamLeaderMode == 1);
            }
        }
    }
}
