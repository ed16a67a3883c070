/*
 * Holds the data behind each sandbox button: a label, a sprite name and an ItemAction that a click
 * runs. Menu items call a stored delegate, while unit and skill items pass their id to the
 * SandBoxController singleton.
 */
using System;

namespace valriren
{
    public class SandBoxBaseItemData
    {
        public string iconName = string.Empty;
        public string buttonName = string.Empty;

        public SandBoxBaseItemData()
        {
            buttonName = string.Empty;
            iconName = string.Empty;
        }
        public SandBoxBaseItemData(string btn, string icon)
        {
            buttonName = btn;
            iconName = icon;
        }

        /// <summary>
        /// The base item does nothing when clicked; subclasses supply the behaviour.
        /// </summary>
        public virtual void ItemAction()
        {

        }
    }

    public class SandBoxMenuItemData : SandBoxBaseItemData
    {
        public Action menuAction;
        public SandBoxMenuItemData(string btn, string icon, Action action)
            : base(btn, icon)
        {
            menuAction = action;
        }

        public override void ItemAction()
        {
            if (menuAction != null)
            {
                menuAction();
            }
        }
    }

    public class SandBoxUnitItemData : SandBoxBaseItemData
    {
        public UnitIDEnum unitID;
        /// <summary>
        /// The enum name serves as both the button label and the sprite name.
        /// </summary>
        public SandBoxUnitItemData(UnitIDEnum id)
            : base(id.ToString(), id.ToString())
        {
            unitID = id;
        }

        public override void ItemAction()
        {
            // Does nothing when no SandBoxController exists in the level.
            if (LevelSingleton<SandBoxController>.Instance != null)
            {
                LevelSingleton<SandBoxController>.Instance.CreateUnit(unitID);
            }
        }
    }

    public class SandBoxSkillItemData : SandBoxBaseItemData
    {
        public SkillIDEnum skillID;
        /// <summary>
        /// For a name like "Skill_Fire", the label becomes "Fire" and the icon becomes "icon_Fire";
        /// Replace changes every occurrence.
        /// </summary>
        public SandBoxSkillItemData(SkillIDEnum id)
            :base(id.ToString().Replace("Skill_",string.Empty),
                  id.ToString().Replace("Skill","icon"))
        {
            skillID = id;
        }

        public override void ItemAction()
        {
            if (LevelSingleton<SandBoxController>.Instance != null)
            {
                LevelSingleton<SandBoxController>.Instance.UseSkill(skillID);
            }
        }
    }
}
