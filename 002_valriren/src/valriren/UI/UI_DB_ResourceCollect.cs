/*
 * Plays the gain effect for a collected amount only when the requested resource type matches this
 * widget's type, and returns whether it did.
 */
using UnityEngine;


namespace valriren.UI
{
	public class UI_DB_ResourceCollect : UI_ResourceGainEffect
	{
		public ResourceType m_resourceType;
				
		public bool ShowCollect(ResourceType resType, Vector3 pos, int num, System.Action<int> callback) {
			if (m_resourceType == resType) {
				CreateEffect(num, pos, Vector3.one, callback);
				
				return true;
			}
			return false;
		}
	}
}
