/*
 * Shakes the camera with the given strength at ToObject's position when an object is assigned, or
 * at ToPosition otherwise. The choice depends only on whether ToObject is set.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace valriren
{
	[Name("Shake Camera")]
	[Category("#Siege.Level/Camera")]
	public class Action_CameraShake : ActionTask
	{
		public enum TargetType
		{
			Object,
			Position
		};

		public TargetType type;
		public GameObject ToObject;
		public Vector3 ToPosition = Vector3.zero;
		public float factor = 1.0f;

		protected override string info
		{
			get { return "Shake Camera"; }
		}

		protected override string OnInit()
		{
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			if (CameraController.instance)
			{
				if (ToObject)
				{
					CameraController.instance.Shake(ToObject.transform.position, factor);
				}
				else
				{
					CameraController.instance.Shake(ToPosition, factor);
				}
			}

			// Reports success at once, even when no camera controller exists.
			EndAction(true);
		}
	}
}
