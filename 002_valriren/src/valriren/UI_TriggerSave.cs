/*
 * Holds one GameObject reference, which can be set in the Unity inspector.
 */
using UnityEngine;

namespace valriren
{
	public class UI_TriggerSave : MonoBehaviour
	{
		public GameObject m_trigger;
    }
}
