/*
 * Moves a blackboard object to a fixed or randomly offset position and sets its active state, then
 * succeeds; a null object is left alone.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;
namespace valriren
{
	[Name("Set Position")]
	[Category("#Siege.Action")]
	public class Action_SetPosition : ActionTask {
		public bool useRandomPosition;
		public BBGameObject obj = new BBGameObject();
		public bool toActive = true;
		public BBVector position = new BBVector();
		public float randomRange = 100f;
		
		protected override string info	{
			get{ 
				return string.Format("Set [{0}]\nPosition = {1}", obj.value==null ? "null" : obj.value.name, position.value); }
		}
		
		protected override void OnExecute()	{
			if( obj.value!=null ) {
				obj.value.transform.position = newPosition;
				obj.value.SetActive(toActive);
			}
			EndAction(true);
		}
		
		private Vector3 newPosition{
			get{
				if( !useRandomPosition )
					return position.value;
				// The offset comes from Unity's Random when IsLocal is true, and from PseudoRandom
				// otherwise; e.g. randomRange 100 and a unit-circle sample (0.5, -0.2) shift x by
				// 50 and y by -20.
				Vector2 v = IsLocal? Random.insideUnitCircle*randomRange : PseudoRandom.insideUnitCircle * randomRange;
				return position.value + new Vector3(v.x, v.y, position.value.z);
			}
		}
	}
}
