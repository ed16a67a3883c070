/*
 * Chain line that starts at a sender or a first target. Every jumpInterval seconds it links from
 * the last point to the nearest active unit within maxJumpRange that is not yet in targetList.
 * Each jump adds a following point and a line through the ChainLineEffect base. Once
 * maxTargetCount targets are reached or no candidate remains, StartRemove schedules cleanup.
 * CleanUp resets the search state before the base class releases the points.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class JumpChainLine : ChainLineEffect
	{
		public BaseUnit sender;
		public float maxJumpRange = 150f;
		public float jumpInterval = 0.1f;
		public int maxTargetCount = 5;
		
		protected float preJumpTime;
		protected List<BaseUnit> searchResult = new List<BaseUnit>();
		public List<BaseUnit> targetList = new List<BaseUnit>();


		protected int targetCount {
			get {
				return targetList.Count;
			}
		}
		
		
		protected override void RealUpdate()
		{
			// Once removal is scheduled, no further jumps happen.
			if (isRemoving)
				return;
			//destroyed if targetCount >= maxTargetCount
			if (targetCount >= maxTargetCount)
			{
				StartRemove();
				return;
			}

			// Jumps are spaced by jumpInterval in PvpTime; Init and each Jump set the reference
			// time.
			if (PvpTime.time - preJumpTime < jumpInterval)
				return;
			
			var next = nextTargetUnit;
			//check next target
			if (next == null)
			{
				StartRemove();
				return;
			}

			Jump(next);
		}
		
		protected virtual BaseUnit nextTargetUnit
		{
			get
			{
				if (prePoint == null)
					return null;
				// The search is centered on the last point object, and searchResult is reused for
				// each search.
				UnitManager.GetUnitsInCircle(prePoint.transform.position, maxJumpRange, ref searchResult);
				searchResult.RemoveAll(TargetFilter);
				if (searchResult.Count == 0)
					return null;
				
				// Nearest first: with candidates at 40 and 90 units, the one at 40 is chosen.
				searchResult.Sort(SortByDistanceToPreTarget);
				
				return searchResult[0];
			}
		}
		
		protected virtual bool TargetFilter(BaseUnit u)
		{
			//①u不存在 ②已经存在targetList ③GameObject.activeInHierarchy为false
			if (u == null || targetList.Contains(u) || !u.gameObject.activeInHierarchy)
				return true;
			return false;
		}
		
		protected int SortByDistanceToPreTarget(BaseUnit u1, BaseUnit u2)
		{
			if (u1 == null || u2==null || prePoint==null)
				return 0;

			float dis1 = Util2D.Distance2DLogic(prePoint.transform.position, u1.transform.position);
			float dis2 = Util2D.Distance2DLogic(prePoint.transform.position, u2.transform.position);
			
			if (dis1 < dis2)
				return -1;
			if (dis1 > dis2)
				return 1;
			return 0;
		}
		

        
		public virtual void Jump(BaseUnit target)
		{
			if (target == null)
				return;
			
			//add target to the list
			var targetObj = CreateLinePointObject(target);
			AddLinePoint(targetObj);
			targetList.Add(target);
			preJumpTime = PvpTime.time;
		}
        
        


		public virtual void Init(BaseUnit sender, BaseUnit firstTarget, string senderAttachPointName=null)
		{
			// An exact zero position on either unit aborts the init.
			if (firstTarget==null || sender==null 
				|| firstTarget.transform.position==Vector3.zero || sender.transform.position==Vector3.zero)
				return;

			//set original position
			transform.position = sender.transform.position;	
			//create first link
			var firstTargetObj = CreateLinePointObject(firstTarget);
			var senderObj = CreateLinePointObject(sender, senderAttachPointName);

			//add to linePointList
			CreatePointEffect(senderObj);
			AddLinePoint(senderObj);
			AddLinePoint(firstTargetObj);

			targetList.Add(firstTarget);
			preJumpTime = PvpTime.time;
		}
        
		/// <summary>
		/// Without a sender, the chain starts at the first target with no line; the first jump
		/// draws the first line.
		/// </summary>
		public virtual void Init(BaseUnit firstTarget)
		{
			if (firstTarget==null)
				return;
			

			var firstTargetObj = CreateLinePointObject(firstTarget);
			
			//add to linePointList
			AddLinePoint(firstTargetObj);

			targetList.Add(firstTarget);
			preJumpTime = PvpTime.time;
			
			sender = null;
		}

		protected override void CleanUp()
		{
			searchResult.Clear();
			targetList.Clear();
			preJumpTime = 0f;
			base.CleanUp();
		}
	}
}
