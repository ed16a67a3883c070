/*
 * Moves the camera to an object or position, with a local fog revealer placed at the target, then
 * optionally runs a dialogue tree. The sequence is OnExecute, then ShowDialog once the move time
 * has passed, then OnFinish when the dialogue ends (or right away without one), then DestroyFow.
 * DestroyFow removes the revealer, waits `wait` seconds, optionally sends the camera back and ends
 * the action. The saved start position and the revealer are shared between these steps.
 */
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.DialogueTrees;
using ParadoxNotion.Design;

namespace valriren
{
	[Name("Camera Move(Fow&Dialog)")]
	[Category("#Siege.Level/Camera")]
	public class Action_CameraFowDialog : Action_CameraBase
	{
		public enum TargetType
		{
			Object,
			Position
		};

		public TargetType type;
		public GameObject ToObject;
		public Vector3 ToPosition = Vector3.zero;
		public DialogueTree dialog;
		/// <summary>
		/// Passed to UtilGO.CreateLocalFowRevealer as the size of the revealed area.
		/// </summary>
		public Vector2 range = new Vector2(300,300);
		public float wait = 1;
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

				return "FOW Camera Not Set";
			}
		}

		protected override void OnExecute()
		{
			if (m_camera != null)
			{
				// Saved before the move so that autoGoBack can return the camera here.
				m_backPos = m_camera.transform.position;
                fowGO = UtilGO.CreateLocalFowRevealer(range);

				if (type == TargetType.Position)
				{
					fowGO.transform.position = ToPosition;
					m_camera.MoveTo(ToPosition, FinalMoveTime);
					StartCoroutine(ShowDialog());
				}
				else if (type == TargetType.Object)
				{
					if (ToObject)
					{
						fowGO.transform.position = ToObject.transform.position;
						m_camera.MoveTo(ToObject.transform.position, FinalMoveTime);
						StartCoroutine(ShowDialog());
					}
					else
					{
						// The revealer was created before the target was checked, so it is removed
						// here when there is no object to move to.
						Object.Destroy(fowGO);
						EndAction();
					}
				}
			}
			else
			{
				EndAction();
			}
		}

		private System.Collections.IEnumerator ShowDialog()
		{
			// Lets the camera finish its move before the dialogue starts.
			yield return new WaitForSeconds(FinalMoveTime);

			if (dialog)
			{
				// OnFinish is passed as the graph's finish callback, so the wait and the camera
				// return start only when the dialogue ends.
				dialog.StartGraph(OnFinish);
			}
			else
			{
				OnFinish();
			}
		}

		private System.Collections.IEnumerator DestroyFow()
		{
			if (fowGO)
			{
				Object.Destroy(fowGO);
			}

			// The revealer is already gone during this wait, while the camera still stays at the
			// target.
			yield return new WaitForSeconds(wait);

			if (autoGoBack)
			{
                // Reads the controller singleton again here rather than the cached m_camera.
                CameraController cci = CameraController.instance;
                if (cci != null)
                {
                    cci.MoveTo(m_backPos, FinalMoveTime);
                }
			}

			// MoveTo is not waited on, so the action ends while the camera may still be travelling
			// back.
			EndAction();
		}

		private void OnFinish()
		{
			StartCoroutine(DestroyFow());
		}
	}
}
