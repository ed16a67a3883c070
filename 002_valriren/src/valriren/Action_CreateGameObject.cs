/*
 * Spawns a pooled copy of a prefab at a point chosen by createAt, gives it the agent's tag,
 * activates it and stores it in saveAs. When createAt is TargetObject and targetObjectList has
 * entries, one copy is made at each listed object instead and may be parented to it. This list
 * path leaves saveAs unchanged. On the single path the copy can be asked to attach to a parent by
 * message, and an EffectBase on it is played for a custom duration. Subclasses can override
 * InitData, which runs on each created object before tagging and activation.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[Category("#Siege.Action")]
	[Name("Create GameObject")]
	public class Action_CreateGameObject : ActionTask 
	{
		public enum CreateAt
		{
			TouchPosition = 0,
			AgentPosition,
			TargetObject,
			TargetPosition,
			AgentAttachPoint
		}

		public CreateAt createAt;
		public GameObject gamePrefab;
		
		public bool createAsChild;
		
		[HideInInspector]
		public BBGameObject targetObject = new BBGameObject();
		
		[HideInInspector]
		public BBGameObjectList targetObjectList = new BBGameObjectList();

		[HideInInspector]
		public BBVector targetPosition = new BBVector();

		[HideInInspector]
		public BBString attachPointName = new BBString();

		public Vector3 offset = Vector3.zero;

		public BBGameObject	saveAs = new BBGameObject();
		
		public BBFloat 		effectObjDuration = new BBFloat();
		
		/// <summary>
		/// Cached after the first match, so later reads skip the search and ignore later changes to
		/// attachPointName.
		/// </summary>
		private Transform attachPoint;

		protected override string info{
			get{
				if(gamePrefab == null)
					return "Create null";
				return "Create " + gamePrefab.name;
			}
		}
		
		protected Vector3 createPosition
		{
			get{
				switch(createAt)
				{
				case CreateAt.AgentPosition:
					return agent == null ? Vector3.zero : agent.transform.position;
				case CreateAt.TouchPosition:
					Vector3 v = Util2D.touchPositionOnMap;
					// The touch position is moved to the map's depth.
					v.z = SiegeConfig.ZofMap;
					return v;
				case CreateAt.TargetObject:
					if(targetObject != null && targetObject.value != null)
					{
						return targetObject.value.transform.position;
					}
					// A missing object here, or a null vector below, falls through to zero, and
					// CreateObject treats zero as no position.
					break;
				case CreateAt.TargetPosition:
					if(targetPosition != null)
					{
						return targetPosition.value;
					}
					break;
				case CreateAt.AgentAttachPoint:
					if(attachPoint == null)
					{
						if(agent == null)
							return Vector3.zero;
						tk2dSpriteAttachPoint attachPoints = agent.gameObject.GetComponent<tk2dSpriteAttachPoint>();
						// An agent without attach points spawns at its own position.
						if(attachPoints == null || attachPoints.attachPoints == null || attachPoints.attachPoints.Count == 0)
						{
							return agent.transform.position;
						}
						foreach(Transform trans in attachPoints.attachPoints)
						{
							if(trans.name == attachPointName.value)
							{
								attachPoint = trans;
								break;
							}
						}
					}
					if(attachPoint == null)
					{
						return agent.transform.position;
					}
					return attachPoint.position;
				}
				return Vector3.zero;
			}
		}
		
		protected GameObject parentObject
		{
			get{
				// Only AgentPosition and TargetObject yield a parent, so createAsChild has no
				// effect in the other modes.
				switch(createAt)
				{
				case CreateAt.AgentPosition:
					return agent.gameObject;
				case CreateAt.TouchPosition:
					return null;
				case CreateAt.TargetObject:
					return targetObject.value;
				default:
					return null;
				}
			}
		}
		
		protected override void OnExecute(){
			if(gamePrefab == null){
				EndAction(false);
				return;
			}
			// A non-empty list takes priority over the single targetObject in TargetObject mode.
			if(createAt == CreateAt.TargetObject &&
			   targetObjectList.value != null &&
			   targetObjectList.value.Count > 0)
			{
				CreateObjectList(gamePrefab, targetObjectList.value, createAsChild, offset);
				EndAction(true);
				return;
			}
			
			GameObject go = CreateObject(gamePrefab, createPosition, offset);
			if(go)
			{
				go.name = gamePrefab.name;
				if(agent != null)
				{
					go.tag = agent.tag;
				}
				go.SetActive(true);
				if(createAsChild && parentObject != null)
				{
					// The copy handles parenting itself; no error occurs if nothing receives the
					// message.
					go.SendMessage("AttachToObject", parentObject, SendMessageOptions.DontRequireReceiver);
				}
				// A duration of zero or less keeps the effect's own execute mode.
				if(effectObjDuration.value > 0)
				{
					EffectBase effect = go.GetComponent<EffectBase>();
					if(effect)
					{
						effect.executeMode = EffectBase.ExecuteMode.CustomDuration;
						effect.customDuration = effectObjDuration.value;
						effect.Play();
					}
				}
				saveAs.value = go;
				EndAction(true);
			}
			else
			{
				EndAction(false);
			}
		}
		
		protected GameObject CreateObject(GameObject prefab, Vector3 pos, Vector3 offset)
		{
			// A position exactly at the origin is rejected, so that point can never be used.
			if(prefab == null || pos == Vector3.zero)
			{
				return null;
			}
			// The offset is added in world space and the prefab's rotation is kept.
			GameObject go = PoolUtil.InstantiateWithPool(prefab, pos + offset, prefab.transform.rotation);
			InitData(go);
			return go;
		}
		
		protected GameObject CreateObject(GameObject prefab, GameObject target, Vector3 offset)
		{
			if(prefab == null || target == null)
			{
				return null;
			}
			return CreateObject(prefab, target.transform.position, offset);
		}
		
		protected void CreateObjectList(GameObject prefab, List<GameObject> objList, bool isChild, Vector3 offset)
		{
			if(prefab == null || objList.Count == 0)
			{
				return;
			}
			foreach(GameObject go in objList)
			{
				if(go == null)
					continue;
				GameObject newObj = CreateObject(prefab, go, offset);
				if(newObj == null)
					continue;
				newObj.name = prefab.name;
				if(agent != null)
				{
					newObj.tag = agent.tag;
				}
				newObj.SetActive(true);
				if(isChild)
				{
					// The list path parents the copy directly instead of sending the attach
					// message.
					newObj.transform.parent = go.transform;
				}
			}
		}

		protected virtual void InitData(GameObject go)
		{
		}
	}
}
