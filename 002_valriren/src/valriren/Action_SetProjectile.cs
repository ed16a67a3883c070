/*
 * Sends a SetTarget message to a projectile object, then succeeds. The message carries either
 * Util2D.touchPositionOnMap or the blackboard target object, depending on targetType.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
using valriren;
namespace valriren
{
	[Name("Set Projectile")]
	[Category("#Siege.Action")]
	public class Action_SetProjectile : ActionTask {
		public BBGameObject projectile = new BBGameObject();
		public enum ProjectileTargetType{
			Object,
			Position,
		}
		public ProjectileTargetType targetType;
		public BBGameObject targetObj = new BBGameObject();
		
		protected override void OnExecute()	{
			GameObject proj=projectile.value;
			if (proj) {
				if(targetType==ProjectileTargetType.Position) {
					// DontRequireReceiver means a projectile without a SetTarget method ignores
					// the message instead of raising an error.
					proj.SendMessage("SetTarget", Util2D.touchPositionOnMap, SendMessageOptions.DontRequireReceiver);
				}else if(targetType==ProjectileTargetType.Object) {
					proj.SendMessage("SetTarget", targetObj.value, SendMessageOptions.DontRequireReceiver);
				}
			}
			EndAction(true);
		}
	}
}
