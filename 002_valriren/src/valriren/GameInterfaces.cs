/*
 * Declares the contracts that game objects and UI controllers implement: attacking, moving, skill
 * use, animation facing, Bezier sampling, touch gesture handling, resource collection, tech
 * level-up data, and callback sets through which screens send requests. Several contracts pair an
 * action method with a completion property, such as Attack with isAttackCompleted, Move with
 * isMoveCompleted and SelfLookAt with isLookAtCompleted. This lets an action be started now and
 * checked for completion later. The request callbacks take unit, skill or leader IDs and return
 * nothing, so any outcome must come back some other way.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public interface IAttacker
    {
        void Attack(GameObject target);
        void StopAttack();
        /// <summary>
        /// Reports whether the attack begun by Attack has finished; StopAttack ends it early.
        /// </summary>
        bool isAttackCompleted { get; }
        bool IsValidEnemy(GameObject target);
        bool IsInAttackRange(GameObject go);
    }

    public interface IBezierCurve
    {
        /// <summary>
        /// By the usual Bezier convention, t runs from 0 at the curve's start to 1 at its end.
        /// </summary>
        Vector3 GetPoint(float t);
    }

    public interface ICompositeAnimation
    {
        void SelfLookAt(Vector3 dir);
        void PlayAnimation(UnitAnimation unitAni);
        bool isLookAtCompleted { get; }
        /// <summary>
        /// Turns a single child by index, in contrast to SelfLookAt, which turns the whole object.
        /// </summary>
        void ChildLookAt(Vector3 dir, int childIndex);
        ICompositeAnimation GetChildAnimation(int index);
    }

    public interface IEasyToucher
    {
        bool On_SimpleTap(Gesture gesture);
        bool On_DoubleTap(Gesture gesture);
        bool On_LongTapStart(Gesture gesture);
        bool On_LongTapEnd(Gesture gesture);
        bool On_LongTap(Gesture gesture);
        bool On_TouchDown2Fingers(Gesture gesture);
        bool On_TouchUp2Fingers(Gesture gesture);
        bool On_SwipeStart(Gesture gesture);
        bool On_Swipe(Gesture gesture);
        bool On_SwipeEnd(Gesture gesture);
        bool On_TouchDown(Gesture gesture);
        bool On_TouchUp(Gesture gesture);
        bool On_TouchStart(Gesture gesture);
        bool On_SimpleTap2Fingers(Gesture gesture);
        bool On_PinchIn(Gesture gesture);
        bool On_PinchOut(Gesture gesture);
        bool On_SwipeStart2Fingers(Gesture gesture);
        bool On_Swipe2Fingers(Gesture gesture);
        bool On_SwipeEnd2Fingers(Gesture gesture);
        bool On_DragStart(Gesture gesture);
        bool On_Drag(Gesture gesture);
        bool On_DragEnd(Gesture gesture);
        bool On_TouchStart2Fingers(Gesture gesture);
        bool disabled();
    }

    public interface ILevelUpInfo
    {
        int UnitID { get; }
        int CurLevel { get; }
        int NeedCrystal { get; }
        /// <summary>
        /// Progress can be derived from the two times, for example (120 - 30) / 120 = 0.75 when 30
        /// of 120 seconds remain.
        /// </summary>
        float LevelUpLeftTime { get; }
        float LevelUpWholeTime { get; }
        bool LevelUping { get; }
        int CostDiamond { get; }
        int DirectLevelUpCostDiamond { get; }
        string Name { get; }
        string Description { get; }
        int UnlockLevel { get; }
        int LevelUpNeedBuildLevel { get; }
        TechDetailInfo DetailCurLevel { get; }
        TechDetailInfo DetailNextLevel { get; }
        /// <summary>
        /// Returns the verdict and fills lackResource through an out parameter, so a single call
        /// yields both the result and any shortfall.
        /// </summary>
        TechLevelUpResult CanLevelUp(out List<valriren.UI.BuyResourceItem> lackResource);
    }

    public interface IMilitaryAssignmentUICallBack
    {
        /// <summary>
        /// A default on an interface method comes from the type the call is made through, so calls
        /// made via this interface pass false even if an implementation declares another default.
        /// </summary>
        void LeaderCreateUnitReq(TeamLeaderID leader, UnitIDEnum unit, bool useDiamond = false);
        void LeaderCancelCreateUnitReq(TeamLeaderID leader, UnitIDEnum unit);
        void LeaderKillUnitReq(TeamLeaderID leader, UnitIDEnum unit);
        void LeaderCreateUnitImmediatelyReq(TeamLeaderID leader);
        void QuitReq();
        void LeaderCreateUnitByDefault(TeamLeaderID leader, bool useDiamond = false);
    }

    public interface IMove
    {
        void Move(Vector3 pos);
        void Move(GameObject go);
        void StopMove();
        bool isMoveCompleted { get; }
        /// <summary>
        /// Sits beside isMoveCompleted as a second state flag for the current move.
        /// </summary>
        bool needReplanMove { get; }
    }

    public interface INotificationCallBack
    {
        void ReadAttackReplay(int i);
        void DisplayAttackReplay(int i);
        void ReadDefendReplay(int i);
        void DisplayDefendReplay(int i);
        void GetReward(int i);
        void Quit();
    }

    public interface IPrefab
    {
        /// <summary>
        /// Typed as Component, so any Unity component can serve as the template.
        /// </summary>
        Component Prefab { get; }
        void Clear();
    }

    public interface IResourceCollect
    {
        bool isCollectable { get; }
        void CollectResource();
        ResourceType resourceType { get; }
        Vector3 collectPosition { get; }
        bool HasFull { get; }
    }

    public interface ISkillUser
    {
        BaseSkill currentSkill { get; }
        void UseSkill(int index);
    }

    public interface ISubSysMgr
    {
        LoadLevelMgr GetLoadLevelMgr();
        void SwitchSubSys(SubSysPara sysPara);
    }

    public interface ITechCenterCtrllerCallBack
    {
        /// <summary>
        /// Units and traps take UnitIDEnum while skills take SkillIDEnum, even though the skill
        /// parameters are also named unitID.
        /// </summary>
        void UnitLevelUpRequest(UnitIDEnum unitID, bool useDiamond = false);
        void UnitCancelLevelUpRequest(UnitIDEnum unitID);
        void UnitLevelUpImmediatelyRequest(UnitIDEnum unitID);
        void UnitLevelUpWithDiamondRequest(UnitIDEnum unitID);
        void TrapLevelUpRequest(UnitIDEnum unitID, bool useDiamond = false);
        void TrapCancelLevelUpRequest(UnitIDEnum unitID);
        void TrapLevelUpImmediatelyRequest(UnitIDEnum unitID);
        void TrapLevelUpWithDiamondRequest(UnitIDEnum unitID);
        void SkillLevelUpRequest(SkillIDEnum unitID, bool useDiamond = false);
        void SkillCancelLevelUpRequest(SkillIDEnum unitID);
        void SkillLevelUpImmediatelyRequest(SkillIDEnum unitID);
        void SkillLevelUpWithDiamondRequest(SkillIDEnum unitID);
        void ReturnRequest();
    }
}
