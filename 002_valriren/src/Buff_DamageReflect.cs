/*
 * Reflects part of each hit back at its attacker. On add it subscribes to the owner unit's event
 * callback, and on each GetHit it fills one reused HitInfo with the hit value times reflectPercent
 * and sends it to the hit's source. On remove it unsubscribes before the base cleanup.
 */
using UnityEngine;
using valriren;

public class Buff_DamageReflect : Buff
{
	public float reflectPercent = 0.4f;
	
	protected Unit unit;
	HitInfo reflectDamage = new HitInfo();
	
	public override void OnBuffAdd ()
	{
		base.OnBuffAdd ();
		
		unit = UnitManager.GetUnit (owner) as Unit;
		if (unit)
		{
			unit.UnitEventCallback += OnUnitEventCallback;
		}
	}
	
	public override void OnBuffUpdate ()
	{
		base.OnBuffUpdate ();
	}
	
	public override void OnBuffRemove ()
	{
		if (unit)
		{
			unit.UnitEventCallback -= OnUnitEventCallback;
		}
		unit = null;

		base.OnBuffRemove ();
	}
	
	protected void OnUnitEventCallback (UnitEventInfo info)
	{
		if (info.unitEvent == UnitEvent.GetHit)
		{
			HitInfo hitInfo = (HitInfo)info.eventData[0];
			print(hitInfo);
			// Hits already marked Reflect are skipped, so two reflecting units never bounce damage
			// back and forth; e.g. a 100 hit at 0.4 sends back 40 once.
			if (hitInfo == null
			    || hitInfo.from == null 
			    || hitInfo.damageSource == DamageSource.Reflect)
			    return;
			
			reflectDamage.Reset ();
			reflectDamage.hitValue = hitInfo.hitValue * reflectPercent;
			reflectDamage.from = unit.battle;
			reflectDamage.damageSource = DamageSource.Reflect;
			
			hitInfo.from.GetHit(reflectDamage);
		}
	}
}
