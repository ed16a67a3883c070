/*
 * Moves an object with iTween over flyTime along a randomly generated 2D path between two
 * transforms. It then flies at a fixed speed onto the end transform if that is still active, and
 * calls OnMoveCompleted for subclasses. Setting reGenerateRandomPath makes the next update build a
 * fresh path from the stored transforms.
 */
using UnityEngine;

namespace valriren
{	
	public class RandomPathMoveObject : PvpBehaviour
	{
		public int pathPointCount = 6;
		public float flyTime = 3f;
		public float flySpeed = 300f;

		public Transform startObj;
		public Transform endObj;
		
		public bool reGenerateRandomPath = false;
		
		protected Vector3[] randomPath;
		protected Vector3 startPos;
		protected Vector3 endPos;

		public void Move(Transform from, Transform to)
		{
			if (from == null || to==null)
				return;
			startObj = from;
			endObj = to;
			randomPath = Util2D.GenerateRandomPath2D(from.position, to.position, pathPointCount);
			Move(randomPath);
		}
		
		public void Move(Vector3[] path)
		{
			if (path!=null && path.Length>0)
			{
				randomPath = path;
				// Snaps to the first path point so the tween starts there.
				gameObject.transform.position = randomPath[0];
				iTween.MoveTo(gameObject, 
					iTween.Hash(
					"path", randomPath,
					"time", flyTime,
					"easetype", iTween.EaseType.easeInOutCubic,
					"oncomplete", "OnRandomPathCompleted"));
			}
		}
		
		
		protected override void RealUpdate()
		{
			if (reGenerateRandomPath)
			{
				randomPath = Util2D.GenerateRandomPath2D(startObj, endObj, pathPointCount);
				Move(randomPath);
				reGenerateRandomPath = false;
			}
		}

		protected virtual void OnRandomPathCompleted()
		{
			if (endObj!=null && endObj.gameObject.activeInHierarchy == true)
			{
				// This second tween targets the transform itself at speed 600, independent of
				// flyTime.
				iTween.MoveTo(gameObject, iTween.Hash("position", endObj, "speed", 600, "easetype", iTween.EaseType.linear, "oncomplete", "OnMoveCompleted"));
			}
			else {
				OnMoveCompleted();
			}
		}
		
		protected virtual void OnMoveCompleted()
		{

		}
		
		
		protected void OnDrawGizmos()
		{
			if (randomPath!=null && randomPath.Length>0)
			{
				iTween.DrawPath(randomPath);
			}
		}
	}
}
