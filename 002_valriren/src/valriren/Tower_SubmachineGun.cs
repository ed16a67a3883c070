/*
 * Makes a temporary tower that removes itself after a set time. Initialize takes the lifetime from
 * the skill level data, using the local owner's skill level (raised from 0 to 1) or level 1
 * otherwise. It then records the spawn time, and each update kills the tower through its battle
 * component once that time has passed.
 */
using UnityEngine;
namespace valriren
{
    public class Tower_SubmachineGun : Tower
    {
        protected float startTimer = 0;
        public float duration = 15;

        public override UnitIDEnum unitID { get { return UnitIDEnum.SubmachineGun; } }

        protected override void Initialize()
        {
            base.Initialize();

            var data = PlayerSkillData.Get(SkillIDEnum.Skill_SubmachineGun);
            // Without skill data, this returns before startTimer is set or the spawn event is
            // raised, so the lifetime counts from time 0.
            if (data == null)
                return;
            int skillLevel = 1;
            if (playerOwner != null && playerOwner.isLocalPlayer)
            {
                skillLevel = GameMgr.Data.playerSkillData.GetSkillLevel(SkillIDEnum.Skill_SubmachineGun);

                if (skillLevel == 0)
                    skillLevel = 1;
            }

            var ld = PlayerSkillLevelData.Get(SkillIDEnum.Skill_SubmachineGun, skillLevel);
            if (ld != null)
            {
                this.duration = ld.Duration;
            }
            this.startTimer = PvpTime.time;

            RaiseUnitEvent(UnitEvent.UnitSpawn, this);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            // Example: start 20 and duration 15 means the tower dies on the first update after
            // time 35.
            if (PvpTime.time - this.startTimer > this.duration)
            {
                battle.Die();
            }
        }
    }
}
