/*
 * Tests whether a 2D logical distance is below a blackboard threshold. distanceType picks the two
 * ends: two blackboard objects, the agent and a blackboard position, the agent and a blackboard
 * object, or a blackboard object and the position. Each branch checks its inputs first and returns
 * false when one is missing. The comparison is strict, so a distance equal to the threshold fails.
 */
using UnityEngine;
using NodeCanvas;
using valriren;

namespace NodeCanvas.Conditions
{
	[Category("#Siege.Condition")]
	[Name("Check Distance")]
	[Task.AgentType(typeof(Transform))]
	public class CheckGameObjectDistance : ConditionTask
	{

		public DistanceType distanceType;

		public enum DistanceType
		{
			ObjectToObject,
			AgentToPos,
			AgentToObject,
			ObjectToPos
		}

		public Variables.BBGameObject ObjectFrom;
		public Variables.BBGameObject ObjectTo;
		
		public Variables.BBFloat distance;
		/// <summary>
		/// Created here so the position branches have a variable even when none is bound in the
		/// inspector.
		/// </summary>
		public Variables.BBVector pos = new Variables.BBVector();
		
		override protected string info
		{
			get
			{
				if (distanceType == DistanceType.ObjectToObject) {
					return "Distance From  " + ObjectFrom + " To " + ObjectTo + " < " + distance.ToString();
				} else if (distanceType == DistanceType.AgentToPos) { 
					return "Distance From  Agent  To " + pos.value + " < " + distance.ToString();
				} else if (distanceType == DistanceType.AgentToObject) { 
					return "Distance From  Agent  To " + ObjectTo.dataName + " < " + distance.ToString();
				} else if (distanceType == DistanceType.ObjectToPos) { 
					// For ObjectToPos, the label names the object after "Position To".
					return "Distance From  Position  To " + ObjectTo.dataName + " < " + distance.ToString();
				}
				return string.Empty;
			}
		}

		override protected bool OnCheck()
		{
			if (distanceType == DistanceType.ObjectToObject) {
				if (ObjectFrom == null || ObjectTo == null) {
        			return false;
        		}
				// Passes both GameObjects straight to the object overload of Distance2DLogic.
				return (Util2D.Distance2DLogic(ObjectFrom.value, ObjectTo.value) < distance.value);
			} else if (distanceType == DistanceType.AgentToPos) { 
				if (agent == null || pos == null) {
					return false;
				}
				return Util2D.Distance2DLogic(agent.transform.position, pos.value, false) < distance.value;
			} else if (distanceType == DistanceType.AgentToObject) { 
				if (agent == null || ObjectTo == null) {
					return false;
				}
				return Util2D.Distance2DLogic(agent.gameObject, ObjectTo.value) < distance.value;
			} else if (distanceType == DistanceType.ObjectToPos) { 
				// This branch tests the object's value rather than the variable, because the next
				// line dereferences its transform.
				if (ObjectTo.value == null) {
					return false;
				}
				return Util2D.Distance2DLogic(ObjectTo.value.transform.position, pos.value, false) < distance.value;
			}
			// Returned for any enum value outside the four declared ones.
			return false;
		}
	}
}
