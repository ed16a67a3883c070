/*
 * Fires pooled projectiles from the agent's unit at the targets chosen by actionTarget, setting
 * their damage and, for AOE projectiles, their area range. OnExecute reads the spawn point once
 * from bulletCreatePos, which rotates through attachPointNames on each read. It then calls
 * CreateBullet once per target. CreateBullet takes an instance from the pool, gives it the
 * sender's tag, sets its target and hit info, and reports it back to the sender. Every path
 * through OnExecute ends with success, even when no bullet is created.
 */
using UnityEngine;
using System.Collections.Generic;
using NodeCanvas;
using NodeCanvas.Variables;

[Category("#Siege.Unit")]
[Name("Create Bullet")]
public class Action_CreateBullet : UnitActionTask {

	public enum ActionTarget
	{
		CurrentEnemy = 0,
		CustomObject,
		CustomObjectList,
		OneOfList
	}

	public valriren.ProjectileComponent bulletPrefab;
	
	public BBFloat 					damage = new BBFloat();
	public BBFloat					aoeRange = new BBFloat();
	
	[HideInInspector]
	public BBGameObject 			specificObject = new BBGameObject();
	[HideInInspector]
	public BBGameObjectList			specificObjectList = new BBGameObjectList();
	
	public string 					attachPointName = string.Empty;
	public List<string>				attachPointNames = new List<string>();
	public int						targetIdx = 0;
	
	public ActionTarget actionTarget = ActionTarget.CurrentEnemy;
	
	protected Transform attachPointTrans = null;
	
	/// <summary>
	/// Next slot in attachPointNames; it wraps back to 0 after the last entry.
	/// </summary>
	protected int m_attachPointIdx = 0;

	protected override string info{
		get{
			return string.Format("CreateBullet [{0}]", bulletPrefab == null ? "null" : bulletPrefab.name);
		}
	}
	
	protected GameObject target
	{
		get{
			// Every mode except CustomObject, including the two list modes, returns the agent's
			// current enemy here.
			if(actionTarget == ActionTarget.CustomObject)
			{
				return specificObject.value;
			}
			else
			{
				return agentUnit != null && agentUnit.battle != null ? agentUnit.battle.enemyObject : null;
			}
		}
	}
	
	public Vector3 bulletCreatePos
	{
		// Each read advances the rotation and overwrites attachPointName. With names [a, b, c],
		// successive reads give a, b, c, a. A name that matches no attach point falls back to the
		// unit's own position.
		get
		{
			if(agentUnit == null || agentUnit.aniCom == null)
				return Vector3.zero;
			if(attachPointNames.Count > 0)
			{
				attachPointName = attachPointNames[m_attachPointIdx];
				if(m_attachPointIdx == attachPointNames.Count - 1)
				{
					m_attachPointIdx = 0;
				}
				else
				{
					m_attachPointIdx++;
				}
			}
			Transform attachPoint = agentUnit.spriteAnimator.GetAttachPointInChild(attachPointName);
			if(attachPoint == null)
			{
				attachPoint = agentUnit.transform;
			}
			return attachPoint.position;
		}
	}
	
	protected override void OnExecute(){
		if(bulletPrefab == null || agentUnit == null
		   || !agentUnit.gameObject.activeInHierarchy)
		{
			EndAction(true);
			return;
		}
		
		// This is read once per execution, so all list targets share one spawn point and the
		// rotation moves by one step per execution.
		Vector3 createPos = bulletCreatePos;
		
		if(actionTarget == ActionTarget.CustomObject)
		{
			CreateBullet(bulletPrefab, createPos,
			             	specificObject.value, agentUnit, damage.value, aoeRange.value);
		}
		else if(actionTarget == ActionTarget.CustomObjectList)
		{
			foreach(GameObject go in specificObjectList.value)
			{
				CreateBullet(bulletPrefab, createPos,
				             	go, agentUnit, damage.value, aoeRange.value);
			}
		}
		else if(actionTarget == ActionTarget.CurrentEnemy)
		{
			CreateBullet(bulletPrefab, createPos,
			             	agentUnit.battle.enemyObject, agentUnit, damage.value, aoeRange.value);
		}
		else if(actionTarget == ActionTarget.OneOfList &&
		        specificObjectList.value.Count > 0)
		{
			// The clamped index is written back. For example, with 3 entries and targetIdx 5, the
			// index becomes 2 and the last entry is fired at.
			targetIdx = Mathf.Clamp(targetIdx, 0, specificObjectList.value.Count - 1);
			CreateBullet(bulletPrefab, createPos,
			             	specificObjectList.value[targetIdx].gameObject, agentUnit, damage.value, aoeRange.value);
		}
		
		EndAction(true);
	}
	
	protected valriren.ProjectileComponent CreateBullet(
		valriren.ProjectileComponent bulletPrefab, Vector3 pos, GameObject target, valriren.BaseUnit sender, float damage, float aoeRange)
	{
		// A position exactly at Vector3.zero counts as no position, so the zero fallback of
		// bulletCreatePos fires nothing.
		if(bulletPrefab == null || pos == Vector3.zero || target == null || sender == null){
			return null;
		}
		
		GameObject go = PoolUtil.InstantiateWithPool(bulletPrefab.gameObject, pos);
		if(go)
		{
			// The projectile carries the sender's tag, which identifies its side.
			go.tag = sender.Tag;
			go.SetActive(true);
		}
		

		valriren.ProjectileComponent bullet = go.GetComponent<valriren.ProjectileComponent>();
		if(bullet)
		{
			bullet.SetTarget(target);
			bullet.InitHitInfo(sender, null);
			bullet.attackInfo.hitValue = damage;
			sender.OnBulletCreatedToSender(bullet);
		}
		
		// The range is set only on LinearProjectileComponent_AOE instances and only when it is
		// positive; otherwise the prefab's own range stays.
		valriren.LinearProjectileComponent_AOE aoeBullet = bullet as valriren.LinearProjectileComponent_AOE;
		if(aoeBullet && aoeRange > 0)
		{
			aoeBullet.aoeRange = aoeRange;
		}
		return bullet;
	}
}
