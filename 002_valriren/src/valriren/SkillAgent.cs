/*
 * Owns a unit's skills. At Start, each prefab in skillPrefabs is instantiated from a pool under
 * this object, given its tag and the unit's skill level, and stored at the same index in skills.
 * Passive skills are started on Start and OnEnable and stopped on OnDisable. Lookups by name or
 * index read the prefabs until the instances exist and the instances afterwards. The UseSkill
 * overloads run a found skill only when it reports itself usable.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	[DisallowMultipleComponent]
	public class SkillAgent : BaseUnitComponent
	{
		public BaseSkill[] skillPrefabs;

		/// <summary>
		/// Kept parallel to skillPrefabs by index, including null slots.
		/// </summary>
		protected List<BaseSkill> skills = new List<BaseSkill>();

		protected BaseSkill currentUsingSkill;

		/// <summary>
		/// Becomes true once the instances exist, switching GetSkill from the prefab array to the
		/// instance list.
		/// </summary>
		private bool isCreateSkillInstance;

		private void Start()
		{
			CreateSkillInstance();
			SetPassiveSkillActive(active: true);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			SetPassiveSkillActive(active: true);
		}

		protected override void OnDisable()
		{
			SetPassiveSkillActive(active: false);
			base.OnDisable();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			foreach (BaseSkill skill in skills)
			{
				if (skill != null)
				{
					Object.Destroy(skill);
				}
			}
			skills.Clear();
			base.OnDestroy();
		}

		private void CreateSkillInstance()
		{
			BaseSkill[] array = skillPrefabs;
			foreach (BaseSkill baseSkill in array)
			{
				if (baseSkill == null)
				{
					// A null placeholder keeps GetSkill(index) pointing at the same slot as in the
					// prefab array.
					skills.Add(null);
					continue;
				}
				BaseSkill baseSkill2 = PoolUtil.InstantiateWithPool(baseSkill);
				baseSkill2.transform.parent = base.transform;
				baseSkill2.tag = base.tag;
				skills.Add(baseSkill2);
				baseSkill2.gameObject.SetActive(true);
				// The skill level is copied only when the owner is a Unit; other owners keep the
				// instance's own level.
				Unit unit = this.unit as Unit;
				if (unit != null)
				{
					baseSkill2.level = unit.skillLevel;
				}
			}
			isCreateSkillInstance = true;
		}

		protected void SetPassiveSkillActive(bool active)
		{
			foreach (BaseSkill skill in skills)
			{
				if (skill != null)
				{
					PassiveSkill passiveSkill = skill as PassiveSkill;
					if (passiveSkill != null)
					{
						if (active)
						{
							// Passive skills are started with the owning unit as the user and
							// stopped without one.
							passiveSkill.UseSkill(unit);
						}
						else
						{
							passiveSkill.StopSkill();
						}
					}
				}
			}
		}

		public BaseSkill GetSkill(string skillName)
		{
			if (isCreateSkillInstance)
			{
				foreach (BaseSkill skill in skills)
				{
					if (skill != null && skill.skillName == skillName)
					{
						return skill;
					}
				}
			}
			else
			{
				BaseSkill[] array = skillPrefabs;
				foreach (BaseSkill baseSkill in array)
				{
					if (baseSkill != null && baseSkill.skillName == skillName)
					{
						return baseSkill;
					}
				}
			}
			return null;
		}

		public BaseSkill GetSkill(int index)
		{
			if (!isCreateSkillInstance)
			{
				// An out-of-range index returns null from either source.
				return (index >= 0 && index < skillPrefabs.Length) ? skillPrefabs[index] : null;
			}
			return (index >= 0 && index < skills.Count) ? skills[index] : null;
		}

		public void UseSkill(int index)
		{
			BaseSkill skill = GetSkill(index);
			if (skill != null && skill.isUsable)
			{
				// With no unit, the skill is used without a user argument.
				if (unit == null)
				{
					skill.UseSkill();
				}
				else
				{
					skill.UseSkill(unit);
				}
			}
		}

		public void CancelCurrentSkill()
		{
		}

		public void UseSkill(string skillName)
		{
			BaseSkill skill = GetSkill(skillName);
			if (skill != null && skill.isUsable)
			{
				if (unit == null)
				{
					skill.UseSkill();
				}
				else
				{
					skill.UseSkill(unit);
				}
			}
		}

		public BaseSkill defaultActiveSkill
		{
			get
			{
				// The first non-null ActiveSkill in slot order.
				for (int i = 0; i < skills.Count; i++)
				{
					if (skills[i] != null && skills[i] is ActiveSkill)
					{
						return skills[i];
					}
				}
				return null;
			}
		}

		public void UseDefaultSkill()
		{
			// Unlike UseSkill, this calls UseSkill without a user even when a unit exists, and
			// records the skill as currentUsingSkill.
			if (defaultActiveSkill != null && defaultActiveSkill.isUsable)
			{
				defaultActiveSkill.UseSkill();
				currentUsingSkill = defaultActiveSkill;
			}
		}

		private void OnSkillFinished(BaseSkill skill)
		{
		}
	}
}
