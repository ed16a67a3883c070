/*
 * Picks units in one of three ways, gives them one command, and ends. Units come from an inspector
 * list, or from UnitManager.allUnits filtered by the player tag plus either a unit ID or an alias.
 * The command either sets the canBeTargeted mask to a toggle value or moves each unit to a 2D
 * point. With the move command, the camera can optionally follow the first unit moved. The info
 * text is built from the same selection and command fields.
 */
using System;
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;

namespace valriren.Actions {
    [Name("Control Unit(s)")]
    [Category("#Siege.Level/Unit")]
    public class Action_SetUnitBehaviour : ActionTask {

        /// <summary>
        /// Serialized choice of command target kind; the field below defaults to Position.
        /// </summary>
        public enum TargetType {
            Object,
            Position,
        }

        [SerializeField]
        protected UnitCategoryType mCategoryType;
        [SerializeField]
        protected UnitIDEnum mUnitID;
        [SerializeField]
        protected string mAlias;
        [SerializeField]
        protected UnitBehaviourType mCommandType;
        [SerializeField]
        protected Action_SetUnitBehaviour.TargetType mCommandTargetTypeArg = TargetType.Position;
        /// <summary>
        /// Value handed to SetMask along with the canBeTargeted mask; the info shows it as Can or
        /// Can't.
        /// </summary>
        [SerializeField]
        protected bool mCommandToogleArg;
        /// <summary>
        /// Destination for the move command, shared by every selected unit.
        /// </summary>
        [SerializeField]
        protected Vector2 mCommandVector2Arg;
        [SerializeField]
        protected Transform mCommandTransformArg;
        /// <summary>
        /// When set, the camera follows the first unit that actually receives a move order.
        /// </summary>
        [SerializeField]
        protected bool mCamFollow;
        /// <summary>
        /// Used only with the SceneUnit category; the ID and Alias categories search all units
        /// instead.
        /// </summary>
        [SerializeField]
        protected List<BaseUnit> mUnitsInScene = new List<BaseUnit>();

        /// <summary> 本地缓存变量 </summary>
        protected string mPlayerTag = PlayerTag.Player.ToString();

        public Action_SetUnitBehaviour() { }

        protected override string info {
            get {
                // Each category has its own not-set message, and a unit ID of zero counts as
                // unset.
                switch (mCategoryType) {
                    case UnitCategoryType.SceneUnit:
                        if (mUnitsInScene == null) {
                            return "<color=#ff0000ff>Unit Not Set</color>";
                        }
                        return CommandString(mUnitsInScene.Count + " units");
                    case UnitCategoryType.ID:
                        if (mUnitID == 0) {
                            return "<color=#ff0000ff>UnitID Not Set</color>";
                        }
                        return CommandString(mUnitID.ToString());
                    case UnitCategoryType.Alias:
                        if (string.IsNullOrEmpty(mAlias)) {
                            return "<color=#ff0000ff>Alias Not Set</color>";
                        }
                        return CommandString(mAlias);
                    default:
                        return null;
                }
            }
        }

        protected override string OnInit() {
            // Recomputed at init so that the filters and the info text compare against the player
            // tag's enum name.
            mPlayerTag = PlayerTag.Player.ToString();

            return base.OnInit();
        }
        protected override void OnExecute() {
            // units stays null for any category not handled below, and DoCommand then returns
            // without acting.
            List<BaseUnit> units = null;
            switch (mCategoryType) {
                case UnitCategoryType.SceneUnit:
                    units = mUnitsInScene;
                    break;
                case UnitCategoryType.ID:
                    // FindAll builds a fresh list of matches on each run, so units spawned after
                    // init are included.
                    units = UnitManager.allUnits.FindAll(FilterByID);
                    break;
                case UnitCategoryType.Alias:
                    units = UnitManager.allUnits.FindAll(FilterByAlias);
                    break;
            }
            DoCommand(units);
            EndAction();
        }

        private bool FilterByID(BaseUnit u) {
            // A unit matches only if it still exists, carries the player tag, and has the
            // configured ID. Units with other tags are ignored even when they share the ID.
            return u && u.IsTagOf(mPlayerTag) && u.unitID == mUnitID;
        }

        private bool FilterByAlias(BaseUnit u) {
            return u && u.IsTagOf(mPlayerTag) && u.alias == mAlias;
        }

        private void DoCommand(List<BaseUnit> units) {
            if (units == null || units.Count < 0) {
                return;
            }
            // Command types other than these two do nothing.
            switch (mCommandType) {
                case UnitBehaviourType.CanBeAttacked:
                    SetUnitMask(units, UnitMask.canBeTargeted);
                    break;
                case UnitBehaviourType.MoveTo:
                    MoveTo(units);
                    break;
            }
        }

        private void MoveTo(List<BaseUnit> units) {
            if (units == null || units.Count < 0) {
                return;
            }
            // Stays true until the camera has been told to follow a unit, so later units do not
            // take the camera. For example, if A has no move component and B and C do, the camera
            // follows B.
            bool haveFollowed = true;
            for (int i = 0, len = units.Count; i < len; i++) {
                // Units without a move component are skipped entirely: they are neither moved nor
                // followed.
                if (units[i] && units[i].move) {
                    units[i].move.MoveTo(mCommandVector2Arg);
                    if (mCamFollow) {
                        // When no camera controller exists, the flag stays true and no unit is
                        // followed.
                        if (haveFollowed && CameraController.instance) {
                            CameraController.instance.FollowTransform(units[i].transform);
                            haveFollowed = false;
                        }
                    }
                }
            }
        }
        private void SetUnitMask(List<BaseUnit> units, UnitMask mask) {
            if (units == null || units.Count < 0) {
                return;
            }
            for (int i = 0, len = units.Count; i < len; i++) {
                if (units[i]) {
                    // The same toggle value is applied to every non-null unit.
                    units[i].SetMask(mask, mCommandToogleArg);
                }
            }
        }

        private string CommandString(string s) {
            switch (mCommandType) {
                case UnitBehaviourType.CanBeAttacked:
                    // With three scene units and the toggle on, this reads roughly "Set Player's 3
                    // units Can Be Attakced" in green, where s comes from the category branch in
                    // info.
                    return string.Format("Set {0}'s {1} <color=#00ff00ff> {2} Be Attakced</color>", mPlayerTag, s, mCommandToogleArg ? "Can" : "Can't");
                case UnitBehaviourType.MoveTo:
                    return string.Format(" {0}'s {1} <color=#00ff00ff> Move To</color> {2}", mPlayerTag, s, mCommandVector2Arg);
                default:
                    return null;
            }
        }
    }
}
