/*
 * Draws a chain of pooled line effects between game objects, keeping each linked point in
 * pointList so that every new point is joined to the point added before it. CreateLinePointObject
 * supplies those points as pooled followers placed on a unit, and CreatePointEffect plays a
 * one-shot effect on a node. StartRemove schedules Remove after duration seconds. Remove then
 * returns every point, and this object itself, to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class ChainLineEffect : PvpBehaviour
	{
		public LineEffectController lineEffectPrefab;
		public EffectBase nodeEffectPrefab;
		protected FollowObject m_pointPrefab;
		protected bool isRemoving;

		public float duration = 0.5f;
		
		protected List<GameObject>	pointList = new List<GameObject>();
		protected readonly string m_pointPrefabPath = "Misc/LineNode";
		
		/// <summary>
		/// Last point added, or null when the list is empty; the next line starts from it.
		/// </summary>
		protected GameObject prePoint {
			get {
				return pointList.Count>0 ? pointList[pointList.Count-1] : null;
			}
		}
		
		protected FollowObject pointPrefab {
			get {
                if (m_pointPrefab == null)
                {
                    // Loaded on first use and cached; if the resource is absent this stays null
                    // and CreateLinePointObject returns null.
                    m_pointPrefab = Resources.Load<FollowObject>(m_pointPrefabPath);
                }
                return m_pointPrefab;
			}
		}
		
		public void AddLinePoint(GameObject go)
		{
			if (go == null)
				return;
			// The line is made before the add, so the first point gets no line (prePoint is null)
			// and each later point links to its predecessor.
			CreateLineEffect(prePoint, go);	
			pointList.Add(go);
		}
		
		protected void StartRemove()
		{
			// A second call cancels the pending Remove, so removal happens duration seconds after
			// the latest call.
			if (isRemoving)
				CancelInvoke("Remove");
			
			Invoke("Remove", duration);
			isRemoving = true;
		}
		
		protected void Remove()
		{
			CleanUp();
		}
		
		protected void CreateLineEffect(GameObject from, GameObject to)
		{
			if (lineEffectPrefab==null || from==null || to==null)
				return;

			LineEffectController controller = PoolUtil.InstantiateWithPool(lineEffectPrefab);
			// The line uses this effect's duration, the same delay StartRemove waits before
			// cleanup.
			controller.m_Duration = duration;
			controller.FireLine(from.transform, to.transform);
			controller.gameObject.SetActive(true);
		}

		protected void CreatePointEffect(GameObject node)
		{
			if (node==null || nodeEffectPrefab==null)
				return;

			EffectBase effect = PoolUtil.InstantiateWithPool(nodeEffectPrefab);
			if (effect == null)
				return;

			effect.executeMode = EffectBase.ExecuteMode.Once;
			effect.transform.position = node.transform.position;
			effect.AttachToObject(node);
			effect.gameObject.SetActive(true);
		}
		
		protected GameObject CreateLinePointObject(BaseUnit u, string attachPointName=null)
		{
			if (u == null || pointPrefab == null)
				return null;

			FollowObject pointObj = PoolUtil.InstantiateWithPool(pointPrefab);
			if (pointObj == null)
				return null;

			EffectComponent uEffectCom = u.effectCom;			
			// The effect area center is used when the unit has an effect component, otherwise its
			// transform; a found attach point overrides both.
			pointObj.transform.position = uEffectCom!=null ? uEffectCom.effectAreaCenter : u.gameObject.transform.position;

			if (attachPointName != null && u.spriteAnimator != null) {
				Transform attach = u.spriteAnimator.GetAttachPoint(attachPointName);
				if (attach != null) {
					pointObj.transform.position = attach.position;
				}
			}

			pointObj.Follow(u.gameObject);
			return pointObj.gameObject;
		}

		protected virtual void CleanUp()
		{
			for (int i=0; i<pointList.Count; i++)
			{
				GameObject go = pointList[i];
                PoolUtil.DestroyWithPool(go);
			}
			pointList.Clear();
			isRemoving = false;

            // Runs after the points are released and the flag is reset, so a reused instance
            // starts with no points and not removing.
            PoolUtil.DestroyWithPool(gameObject);
		}
	}
}
