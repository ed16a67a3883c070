/*
 * Moves the camera to an object or position with a fog revealer at the target, holds for `time`
 * seconds after the move, then cleans up. OnExecute starts the move, and OnUpdate ends the action
 * through ToEnd once the hold is over. ToEnd removes the revealer, optionally sends the camera
 * back to its saved start and ends the action. ToEnd is also called directly when an Object target
 * is missing.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Category("#Siege.Level/Camera")]
	[Name("Camera Move With FOW")]
	public class Action_CameraMoveWithFOW : Action_CameraBase
	{
		public enum TargetType
		{
			Object,
			Position
		};

		public TargetType type;
		public GameObject ToObject;
		public Vector3 ToPosition = Vector3.zero;
		public float time = 2;
		public Vector2 range = new Vector2(300,300);
		public bool autoGoBack;
		protected Vector3 m_backPos;

		private GameObject fowGO;

		protected override string info
		{
			get
			{
				if (type == TargetType.Position)
				{
					return "FOW Camera MoveTo:\n" + ToPosition;
				}

				if (type == TargetType.Object)
				{
					return "FOW Camera MoveTo:\n" + (ToObject != null ? ToObject.name : "<color=#ff0000ff>ToObject Not Set</color>");
				}
				return string.Empty;
			}
		}

		protected override void OnExecute()
		{
			if (m_camera != null)
			{
				// Saved before moving so that ToEnd can return the camera here when autoGoBack is
				// set.
				m_backPos = m_camera.transform.position;
                fowGO = UtilGO.CreateLocalFowRevealer(range);

				if (type == TargetType.Position)
				{
				    fowGO.transform.position = ToPosition;
					m_camera.MoveTo(ToPosition,FinalMoveTime);
				}
				else if (type == TargetType.Object)
				{
					if (ToObject)
					{
						fowGO.transform.position = ToObject.transform.position;
						m_camera.MoveTo(ToObject.transform.position, FinalMoveTime);
					}
					else
					{
						// No object to move to, so the action cleans up and ends right away.
						ToEnd();
					}
				}
			}
		}

		protected override void OnUpdate()
		{
			// The hold counts from the start of the move. For example, time 2 and a move time of 1
			// end the action at 3 seconds elapsed.
			if (elapsedTime >= time + FinalMoveTime)
			{
				ToEnd();
			}
		}

		private void ToEnd()
		{
			// Guarded because the revealer exists only when OnExecute found a camera.
			if (fowGO)
			{
				Object.Destroy(fowGO);
			}

			if (autoGoBack)
			{
				CameraController cci = CameraController.instance;
				if (cci != null)
				{
					cci.MoveTo(m_backPos, FinalMoveTime);
				}
			}

			EndAction();
		}
	}
}
