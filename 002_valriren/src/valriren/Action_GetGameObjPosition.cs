/*
 * Copies a blackboard object's world position into a blackboard vector and succeeds. The object
 * variable must hold an object for this to work.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[NodeCanvas.Category("#Siege.Action")]
	[NodeCanvas.Name("Get GameObject Position")]
	public class Action_GetGameObjPosition : ActionTask
	{
		public BBGameObject m_gameObj;
		public BBVector m_vector;
		
		protected override void OnExecute()
		{
			m_vector.value = m_gameObj.value.transform.position;
			EndAction(true);
		}
	}
}
