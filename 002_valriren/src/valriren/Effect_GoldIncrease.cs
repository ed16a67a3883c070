/*
 * Shows a floating gold amount for resource loot or collection events, and hides its renderer only
 * on collection.
 */
using UnityEngine;

namespace valriren
{
	public class Effect_GoldIncrease : SpriteAnimationEffect
	{
		public Color color = Color.green;
		public float duration = 1f;
		public Vector3 offset = new Vector3(0f, 80f, 0f);
		public Vector3 move = new Vector3(0f, 50f, 0f);

		public override void SetEventInfo(UnitEventInfo info)
		{
			if (info.unitEvent == UnitEvent.ResourceLoot || info.unitEvent == UnitEvent.ResourceCollected)
			{
				if (info.eventData.Length > 0)
				{
					int gold = (int)info.eventData[0];
					// Only a positive amount shows a label, placed at offset from the effect and
					// drifting by move.
					if (gold>0)
						UI_LabelTipManager.Show(string.Format("+{0}", gold), transform.position + offset, move, duration, color);
				}
			}
			
			// Any other event re-enables the renderer, so a reused instance does not stay hidden.
			if (info.unitEvent == UnitEvent.ResourceCollected)
			{
				GetComponent<Renderer>().enabled = false;
			}
			else 
			{
				GetComponent<Renderer>().enabled = true;
			}
		}

	}
}
