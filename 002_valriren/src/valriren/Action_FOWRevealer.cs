/*
 * Reveals fog of war over an area for a fixed time. OnExecute creates a local revealer of the
 * given range at a blackboard position or at an object's position. OnUpdate ends the action after
 * `delay` seconds, and OnStop destroys the revealer, so it is removed however the action stops.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using NodeCanvas.Variables;

namespace valriren
{
	[Name("FOWRevealer")]
	[Category("#Siege.Level/Game")]
	public class Action_FOWRevealer : ActionTask
	{
		public enum MoveType
		{
			Object,
			Position
		};

		public MoveType moveType;
		public GameObject moveToObject;
		/// <summary>
		/// A blackboard-bound vector, read through .value each time it is used.
		/// </summary>
		public BBVector moveToPosition = new BBVector();
		public Vector2 range = new Vector2(300, 300);
		public float delay = 2;

		private GameObject fowGO;

		protected override string info
		{
			get
			{
				if (moveType == MoveType.Position)
				{
					return "FOWRevealer:\n" + moveToPosition.value + ",range:" + range;
				}
                else if (moveType == MoveType.Object)
				{
					return "FOWRevealer:\n" + (moveToObject != null ? moveToObject.name : "null") + ",range:" + range;
				}

				return "FOWRevealer unknown";
			}
		}

		protected override void OnExecute()
		{
            fowGO = UtilGO.CreateLocalFowRevealer(range);

			if (moveType == MoveType.Position)
			{
                fowGO.transform.position = moveToPosition.value;
			}
            else if (moveType == MoveType.Object)
			{
				// Without an object, the revealer keeps the position it was created at.
				if (moveToObject)
				{
					fowGO.transform.position = moveToObject.transform.position;
				}
			}
		}

		protected override void OnUpdate()
		{
			// With delay 2, the action ends on the first update at or after 2 seconds elapsed.
			if (elapsedTime >= delay)
			{
				EndAction();
			}
		}

		protected override void OnStop()
		{
			// Checked because the revealer may already be gone when the action stops.
			if (fowGO)
			{
				Object.Destroy(fowGO);
			}
		}
	}
}
