/*
 * Guide data. BuildingGuideInfo bundles six GuideIDEnum values for the steps of a building guide,
 * next to enums for arrow direction, guide name and guide state.
 */
using UnityEngine;

namespace valriren.Guide
{
    public struct BuildingGuideInfo
    {
        public GuideIDEnum settingGuide;
        public GuideIDEnum build;
        public GuideIDEnum list;
        public GuideIDEnum confirm;
        public GuideIDEnum instant;
        public GuideIDEnum useDiamond;
    }

    public enum GuideArrowDirection
    {
        Left,
        Right,
        Down,
        Up,
    }

    public enum GuideName
    {
        None = 0,
        SelectTeam = 1,
        MoveAttack = 2,
        ForceAttack = 3,
        TeamPutIn = 4,
        ForceMove = 5,
        /// <summary>
        /// The camera guides start at 100, which leaves a gap after ForceMove (5).
        /// </summary>
        CameraMove = 100,
        CameraZoom = 101,
    }

    /// <summary>
    /// A default GuideState is None, the first member.
    /// </summary>
    public enum GuideState
    {
        None,
        Active,
        Running,
        Done,
        Ignor,
    }
} // namespace valriren.Guide
