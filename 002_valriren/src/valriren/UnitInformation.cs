/*
 * Tracks spawn availability, cooldown and gold cost for one unit type. Update advances the
 * cooldown timer by the match time step and refills the count to 1 when the cooldown ends. An
 * unavailable entry is held at count 0 and marked as in cooldown. The gold cost adds the cost buff
 * value to the unit's base cost.
 */
using System;
namespace valriren
{
	public class UnitInformation
	{
		public UnitIDEnum id;
		public int currentNumber = 1;
		public float cd = 3;
		public bool isAvailable;
		public float cdTimer;
		
		protected float originGoldCost;
		public BuffFactor costFactor = new BuffFactor(BuffFactorType.Max, 0f);

		public Action<int> OnValueChanged = delegate(int a) { };
		public UnitInformation(Unit unit)
		{
			this.id = unit.unitID;
			this.isAvailable = true;
			this.currentNumber = 1;
			this.cd = unit.cd;
			this.cdTimer = 0;

			this.originGoldCost = unit.goldCost;
		}

		public float goldCost
		{
			get
			{
				return originGoldCost + costFactor.value;
			}
		}

		public void Update()
		{
			if(this.isAvailable)
			{
				if(InCD)
				{
					this.cdTimer += PvpTime.deltaTime;
					if(this.cdTimer >= this.cd)
					{
						this.InCD = false;
						this.cdTimer = 0f;
						this.currentNumber = 1;
					}
				}
			}else
			{
				// Because InCD is set while unavailable, making the entry available again starts a
				// cooldown from the current timer.
				this.currentNumber = 0;
				InCD = true;
			}
		}

		public float cdPercent
		{
			get
			{
				if(this.cd == 0 || this.cdTimer >= this.cd || !InCD)
					return 0f;
				// Remaining fraction; for example, cd 3 and timer 1.2 give 0.6.
				return 1f - this.cdTimer / this.cd;
			}
		}
		
		public bool InCD{ get; set; }
	}

}
