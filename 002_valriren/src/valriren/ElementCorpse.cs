/*
 * A pooled corpse stands in for a dead unit. SetUnit hides that unit, places the corpse at the
 * unit's position and starts a timer. On each update the corpse fades its sprite and, once the
 * duration has passed, sends both the unit and itself back to the pool. CleanUp resets the name,
 * timer and alpha, so a pooled instance starts empty and opaque.
 */
using UnityEngine;
using valriren;

namespace valriren
{
	public class ElementCorpse : BaseUnit
	{
		public BaseUnit unit;

		public ParticleSystem ps;

		protected float startTime;

		public float duration = 5f;

		public override UnitIDEnum unitID
		{
			get
			{
				return UnitIDEnum.LE_AlienCorpse;
			}
		}

		protected bool isTimeOut
		{
			get
			{
				// True once more than duration seconds of PvpTime have passed since SetUnit
				// recorded startTime.
				return PvpTime.time - startTime > duration;
			}
		}

		protected float fadeAlpha
		{
			get
			{
				// Alpha stays at 1 for the first half of duration, then falls linearly to 0. With
				// duration 5, at 3.75 s elapsed it is 1 - (3.75 - 2.5) / 2.5 = 0.5, and it is
				// clamped to 0 from 5 s on.
				float a = 1f - (PvpTime.time - startTime - duration * 0.5f) / (duration * 0.5f);
				return Mathf.Clamp01(a);
			}
		}

		public UnitSize unitSize
		{
			get
			{
				Unit unit = this.unit as Unit;
				return (!(unit != null)) ? UnitSize.None : unit.sizeType;
			}
		}

		public float energy
		{
			get
			{
				// Energy depends on the dead unit's size: 420 for Large, 220 for Medium and 120
				// for Small. It is 0 for any other size, or when the stored unit is not a Unit.
				Unit unit = this.unit as Unit;
				if (unit == null)
				{
					return 0f;
				}
				switch (unit.sizeType)
				{
				case UnitSize.Large:
					return 420f;
				case UnitSize.Medium:
					return 220f;
				case UnitSize.Small:
					return 120f;
				default:
					return 0f;
				}
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
			InitGridTrigger();
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();

			// Removal needs a unit set by SetUnit; a corpse without one only fades and stays.
			if (this.unit != null && isTimeOut)
			{
				RemoveCorpse();
			}
			FadeOut();
		}

		public virtual void SetUnit(BaseUnit u)
		{
			// A null unit, or one without a battle, returns early and leaves the corpse exactly as
			// it was.
			if (u == null || u.battle == null)
			{
				return;
			}
			unit = u;
			unit.gameObject.SetActive(false);
			startTime = PvpTime.time;
			gameObject.SetActive(true);
			unitTransform.position = u.unitTransform.position;
			if (sprite)
			{
				sprite.SortingOrder = UtilExtern.CalculateSortingOrder(unitTransform);
			}
			Tag = u.Tag;
			this.name = "Corpse_" + u.name;
		}

		protected override void CleanUp()
		{
			base.CleanUp();
			unit = null;
			startTime = 0f;
			this.name = "Corpse";
			if (sprite)
			{
				// Alpha goes back to 1 so that a reused corpse does not start out faded.
				Color color = sprite.color;
				color.a = 1f;
				sprite.color = color;
			}
		}

		public void RemoveCorpse()
		{
			if (unit)
			{
				// The hidden unit is re-enabled before it goes back to the pool, and after that
				// the corpse itself is pooled.
				unit.gameObject.SetActive(true);
				PoolUtil.DestroyWithPool(unit.gameObject);
				unit = null;
			}
			PoolUtil.DestroyWithPool(gameObject);
		}

		public override void LoadOtherPrefabs()
		{

		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		protected void FadeOut()
		{
			if (sprite)
			{
				Color color = sprite.color;
				color.a = fadeAlpha;
				sprite.color = color;
			}
			if (ps)
			{
				// Turning looping off lets the particle effect end instead of repeating while the
				// corpse fades.
				ps.loop = false;
			}
		}

		protected override void InitGridTrigger()
		{
			// Only a detected trigger is created, so this corpse has no detector range of its own.
			RemoveAllGridTirgger();
			detectedGT = CreateDetected();
		}
	}
}
