/*
 * A chain heal that jumps between friendly units. Init heals the first target using a HitInfo
 * built from the sender's final damage or from healValue. Each later Jump scales that value by
 * hitValueFactorPerJump and heals the next target. nextTargetUnit looks around the previous point
 * and picks a living, active Unit of the sender's side within maxJumpRange that has not been hit
 * yet.
 */
using UnityEngine;

namespace valriren
{
	public class ChainHeal : JumpChainLine
	{
		// 是否采用施法者的伤害值 , 采用施放者伤害值时 , 下面的 healValue 字段将会失效
		public bool useSenderDamage = false ;
		public float healValue = 20f ;
		public float hitValueFactorPerJump = 1f ;
		public EffectBase hitEffect ;				// 闪电命中特效虚影(没有移动ani的虚影)
		public Buff hitBuff ;						// 闪电命中增加的buff
		protected HitInfo hitInfo = new HitInfo() ;
		protected string senderTagCache = string.Empty ;
		public override void Jump(BaseUnit target)
		{
			if( null == target || null == target.battle || null == target as Unit || false == target.gameObject.activeInHierarchy || target.transform.position == Vector3.zero )
				return ;
			base.Jump(target);
			ApplyHeal( target ) ;
		}
		protected void ApplyHeal( BaseUnit target )
		{
			// 增加跳治疗伤害跌价
			hitInfo.hitValue *= hitValueFactorPerJump ;
			target.battle.GetHeal( hitInfo ) ;
#region hit effect	============================================================
			if( hitEffect != null )
			{
				GameObject hiteffobj = PoolUtil.InstantiateWithPool( hitEffect.gameObject , target.transform.position , hitEffect.transform.rotation ) ;
				if( hiteffobj != null )
				{
					EffectBase effectBase = hiteffobj.GetComponent<EffectBase>();
					// The spawned object is used without a null check on the component, so the
					// hitEffect prefab must carry an EffectBase.
					effectBase.AttachToObject( target.gameObject ) ;
					effectBase.Play() ;
				}
			}
#endregion 			===================================================================
		}
		protected override BaseUnit nextTargetUnit {
			get {
				if( null == prePoint )
				{
					return null ;
				}
				UnitManager.GetFriendlyUnitsInCircle( prePoint.transform.position , maxJumpRange , senderTagCache , ref searchResult ) ;
				// TargetFilter returns true for units to drop, so RemoveAll leaves only valid
				// candidates.
				searchResult.RemoveAll(TargetFilter);
				if( searchResult.Count == 0 )
				{
					return null ;
				}
				searchResult.Sort(SortByDistanceToPreTarget) ;
				return searchResult[0] ;
			}
		}
		protected override bool TargetFilter (BaseUnit u)
		{
			if( null == u || null == u.battle || u.battle.isDead || targetList.Contains( u ) || null == u as Unit || false == u.gameObject.activeInHierarchy )
			{
				return true ;
			}
			return false ;
		}
		// can be called outside
		public override void Init( BaseUnit sender , BaseUnit firstTarget , string senderAttachPointName = null )
		{
			if( null == firstTarget || null == sender || null == sender.battle || null == firstTarget.battle ) return ;
			base.Init( sender , firstTarget , senderAttachPointName ) ;
			hitInfo.InitParam( sender.battle , firstTarget.battle ) ;
			if( useSenderDamage )
			{
				hitInfo.hitValue = sender.battle.finalDamage ;
			}
			else
			{
				hitInfo.hitValue = healValue ;
			}
			hitInfo.damageSource = DamageSource.Skill ;
			hitInfo.hitBuff = hitBuff ;
			firstTarget.battle.GetHeal( hitInfo ) ;
			senderTagCache = sender.Tag ;
		}
		public void Init( BaseUnit firstTarget , HitInfo info , string senderTag )
		{
			if( null == firstTarget || null == info ) return ;
			// This overload initialises through the one-argument Init and uses the caller's
			// HitInfo as given, ignoring useSenderDamage and healValue. Because HitInfo is a
			// reference type, the per-jump scaling also changes the caller's object.
			Init( firstTarget ) ;
			hitInfo = info ;
			firstTarget.battle.GetHeal( hitInfo ) ;
			senderTagCache = senderTag ;
		}

		protected override void CleanUp ()
		{
			// Replaced with a fresh HitInfo before base cleanup, so a reused
			// instance starts with a clean one.
			hitInfo = new HitInfo() ; 
			base.CleanUp ();
		}
	}
}
