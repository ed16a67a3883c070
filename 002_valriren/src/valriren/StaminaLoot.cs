/*
 * On Start, adds m_Stamina to the user profile's SUPPLY value, then destroys its own GameObject.
 */
using UnityEngine;

namespace valriren
{
	public class StaminaLoot : BaseLoot
	{
		public int m_Stamina;
		private void addStaminaTOUser()
		{
			var user = GlobalManager.Instance.UserProfile;
			user.AddValue(UserProfile.SUPPLY, m_Stamina);
		}

		// Use this for initialization
		private void Start()
		{
			addStaminaTOUser();
			
			GameObject.Destroy(this.gameObject);
		}
	}
}
