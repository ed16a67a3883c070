/*
 * Lets a unit swallow another unit, hold it hidden while the swallowed unit's HP drains at a fixed
 * rate, and then release or destroy it. Devour deactivates the target, records the start time and
 * the target's HP fraction, derives devourTime, enlarges the devourer and sends an optional effect
 * toward an attach point. While isDevouring is true, the animation clips switch to the "Fatty"
 * variants. Once the time runs out, OnUpdate calls OnDevourCompleted, which destroys the swallowed
 * unit and shrinks the devourer back. If the devourer dies first, OnDevourerDead drops the
 * swallowed unit out with the HP it has left.
 */
using UnityEngine;

namespace valriren
{
	public class Unit_ArmsDevourer : Unit
	{
		/// <summary>
		/// Non-null exactly while a unit is swallowed; OnUpdate, isDevouring and both release paths
		/// key off this reference.
		/// </summary>
		public Unit devourUnit;

		/// <summary>
		/// HP fraction the swallowed unit loses per second; it sets both the devour duration and
		/// the HP left if the devourer dies early.
		/// </summary>
		public float hpPercentLostPerSecond = 0.1f;

		public Buff devourerBuff;

		public string devourEffectPoint = "Skill_1";

		public GameObject devourEffectPrefab;

		public float devourScale = 1.2f;

		public float devourTime;

		protected float devourStartTime;

		protected float originDevourUnitHpPercent;

        public Unit_ArmsDevourer()
            : base()
        {
        }

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.AU_Devourer;
			}
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			// A non-null devourUnit with isDevouring false means devourTime has elapsed, so the
			// swallowed unit is finished off here.
			if (this.devourUnit != null && !this.isDevouring)
			{
				this.OnDevourCompleted();
			}
		}

		public void Devour(GameObject obj)
		{
			this.Devour(UnitManager.GetUnit(obj) as Unit);
		}

		public void Devour(Unit target)
		{
			// A second Devour during an active devour is ignored, and so are dead, invulnerable,
			// inactive or battle-less targets.
			if (!this.isDevouring && this.isUnitCanDevour(target))
			{
				this.AddDevourerBuff();
				this.devourUnit = target;
				// Hiding the target removes it from play until one of the release paths
				// reactivates it.
				target.gameObject.SetActive(false);
				this.devourStartTime = PvpTime.time;
				this.originDevourUnitHpPercent = target.battle.hpPercent;
				if (this.hpPercentLostPerSecond > 0f)
				{
					// For example, a target at 0.8 HP with a rate of 0.1 per second gives a
					// devourTime of 8 seconds.
					this.devourTime = this.originDevourUnitHpPercent / this.hpPercentLostPerSecond;
				}
				else
				{
					this.devourTime = 10f;
				}
				this.TweenScale(this.devourScale, 0.5f);
				if (this.devourEffectPrefab)
				{
					GameObject gameObject = PoolUtil.InstantiateWithPool(this.devourEffectPrefab, target.transform.position);
					gameObject.SetActive(true);
					tk2dSpriteAttachPoint component = base.GetComponent<tk2dSpriteAttachPoint>();
					Transform transform = base.transform;
					if (component)
					{
						// Searches the attach points for the one named devourEffectPoint; if none
						// matches, the effect flies toward the devourer's own transform.
						foreach (Transform transform2 in component.attachPoints)
						{
							if (transform2.name == this.devourEffectPoint)
							{
								transform = transform2;
								break;
							}
						}
					}
					LinearMove component2 = gameObject.GetComponent<LinearMove>();
					component2.SetTarget(transform);
				}
			}
		}

		public bool isDevouring
		{
			get
			{
				return this.devourUnit != null && PvpTime.time - this.devourStartTime < this.devourTime;
			}
		}

		protected bool isUnitCanDevour(BaseUnit u)
		{
			return !(u == null) && !(u.battle == null) && u is Unit && u.gameObject.activeInHierarchy && !u.battle.isDead && !u.battle.isInvulnerable;
		}

		protected void AddDevourerBuff()
		{
		}

		protected void TweenScale(float scale, float time)
		{
			iTween.ScaleTo(base.gameObject, new Vector3(scale, scale, scale), time);
		}

		public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
		{
			if (uEvent == UnitEvent.UnitDead)
			{
				this.OnDevourerDead();
			}
			base.RaiseUnitEvent(uEvent, sender, eventData);
		}

		protected void OnDevourerDead()
		{
			if (this.devourUnit != null)
			{
				this.devourUnit.unitTransform.position = this.unitTransform.position;
				// For example, 0.8 starting HP with 3 seconds elapsed at 0.1 per second leaves
				// 0.5, clamped into 0..1 so a long devour cannot go negative.
				float num = this.originDevourUnitHpPercent - (PvpTime.time - this.devourStartTime) * this.hpPercentLostPerSecond;
				num = Mathf.Clamp01(num);
				this.devourUnit.battle.hpPercent = num;
				this.devourUnit.gameObject.SetActive(true);
				// Clearing the reference stops OnUpdate from later treating this unit as a
				// completed devour.
				this.devourUnit = null;
			}
		}

		protected void OnDevourCompleted()
		{
			if (this.devourUnit != null)
			{
				this.devourUnit.unitTransform.position = this.unitTransform.position;
				this.devourUnit.gameObject.SetActive(true);
				// The unit is reactivated before it is returned to the pool.
				PoolUtil.DestroyWithPool(this.devourUnit.gameObject);
				this.devourUnit = null;
				this.devourStartTime = 0f;
			}
			this.TweenScale(1f, 1f);
		}

		protected override void CleanUp()
		{
			// Undoes any leftover TweenScale enlargement so a reused object starts at normal size.
			base.gameObject.transform.localScale = Vector3.one;
			base.CleanUp();
		}

		public override string GetAnimationClip(UnitAnimation ani)
		{
			if (this.isDevouring)
			{
				return string.Format("{0}_{1}Fatty_1", this.animationClipPrefix, ani);
			}
			return base.GetAnimationClip(ani);
		}
	}
}
