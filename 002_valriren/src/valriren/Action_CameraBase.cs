/*
 * Base for the camera actions, whose subclasses check m_camera for null before moving the camera.
 */
using UnityEngine;
using ParadoxNotion.Design;
using NodeCanvas.Framework;

namespace valriren
{
	[Name("")]
	[Category("")]
	public class Action_CameraBase : ActionTask
	{
		public Action_CameraBase()
		{
			
		}

		protected const float MoveTimeMin = 0.1f;
		protected const float MoveTimeMax = 1f;

		protected CameraController m_camera;

		[Range(MoveTimeMin, MoveTimeMax)]
		public float moveDuration = MoveTimeMax;

		protected float FinalMoveTime
		{
			// Clamps even when the field is set outside the slider, so 0.05 becomes 0.1 and 3
			// becomes 1.
			get { return Mathf.Clamp(moveDuration, MoveTimeMin, MoveTimeMax);}
		}

		protected override string OnInit()
		{
			// Cached once at init, so a controller created later is not seen until the task is
			// initialized again.
			m_camera = CameraController.instance;
			return base.OnInit();
		}
	}
}
