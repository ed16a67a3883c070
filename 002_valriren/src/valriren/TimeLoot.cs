/*
 * Loot that only destroys its own GameObject as soon as Start runs.
 */
using UnityEngine;

namespace valriren
{
	public class TimeLoot : BaseLoot
	{
		public string m_timerId;
		public float m_time;

		private void Start()
		{
			GameObject.Destroy( this.gameObject );
		}

		private void OnLoot()
		{
		}
	}
}
