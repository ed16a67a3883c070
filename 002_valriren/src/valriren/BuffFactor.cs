/*
 * A stat value built from a base value plus a list of contributions, combined either by sum or by
 * maximum. The + and - operators append or remove one entry and recompute the cached result read
 * through value.
 */
using System.Collections.Generic;

namespace valriren
{
	public class BuffFactor
	{
		public BuffFactor (BuffFactorType t, float originValue)
		{
			factorType = t;
			this.originValue = originValue;
			this.currentValue = originValue;
		}
		
		public BuffFactor (BuffFactorType t)
		{
			factorType = t;
			originValue = 0;
			this.currentValue = originValue;
		}
		
		public BuffFactor ()
		{
			factorType = BuffFactorType.Add;
			originValue = 0;
			this.currentValue = originValue;
		}
		
		protected float originValue;
		protected float currentValue;
		private BuffFactorType factorType = BuffFactorType.Add;
		protected List<float> factorList = new List<float> ();
		
		public float value { get { return currentValue; } }
		
		/// <summary>
		/// Add gives the base plus every entry; Max gives the largest of the base and the entries.
		/// E.g. base 0 with entries 0.2 and 0.3 gives 0.5 for Add and 0.3 for Max.
		/// </summary>
		protected float CalCurrentValue ()
		{
			switch (factorType)
			{
				case BuffFactorType.Add:
				{
					currentValue = factorAdd;
					break;
				}
				case BuffFactorType.Max:
				{
					currentValue = factorMax;
					break;
				}
			}
			
			return currentValue;
		}
		
		protected float factorAdd
		{
			get {
				if (factorList.Count == 0)
					return originValue;
				
				float value = originValue;
				foreach (float v in factorList)
				{
					value += v;
				}
				return value;
			}
		}
		
		protected float factorMax
		{
			get {
				if (factorList.Count == 0)
					return originValue;
				
				float value = originValue;
				foreach (float f in factorList)
				{
					if (f > value)
						value = f;
				}
				return value;
			}
		}
		
		/// <summary>
		/// Changes and returns the same object, so `factor += x` keeps the reference; a null
		/// operand comes back null.
		/// </summary>
		public static BuffFactor operator + (BuffFactor bf, float f)
		{
			if (bf != null)
			{
				bf.factorList.Add(f);
				bf.CalCurrentValue ();
			}
			
			return bf;
		}
		
		/// <summary>
		/// Removes only the first equal entry; a value never added leaves the list as it is but
		/// still recomputes.
		/// </summary>
		public static BuffFactor operator - (BuffFactor bf, float f)
		{
			if (bf != null)
			{
				bf.factorList.Remove (f);
				bf.CalCurrentValue ();
			}
			return bf;
		}
	}
}
