/*
 * Chain lightning that damages the first target in Init and then jumps between enemy units. The
 * hit value comes from the sender's final damage or from the damage field and is sent with the
 * configured damageSource. Each Jump multiplies the value by hitValueFactorPerJump before hitting
 * the next target, which is chosen from enemies near the previous point.
 */
using UnityEngine;

namespace valriren
{
	public class ChainLightning : JumpChainLine
	{
		// 是否采用施法者的伤害值 , 采用施放者伤害值时 , 下面的 damage 字段将会失效
		public bool useSenderDamage = false ;
		public float damage = 20f ;
		public float hitValueFactorPerJump = 1f ;
		
		public DamageSource damageSource = DamageSource.Skill ;
		
		public EffectBase hitEffect ;				// 闪电命中特效虚影(没有移动ani的虚影)
		public Buff hitBuff ;						// 闪电命中增加的buff
		protected HitInfo hitInfo = new HitInfo() ;
		protected string senderTagCache = string.Empty ;
		public override void Jump(BaseUnit target)
		{
			if( null == target || null == target.battle || null == target as Unit || false == target.gameObject.activeInHierarchy || target.transform.position == Vector3.zero )
				return ;
			base.Jump(target);
			ApplyDamage( target ) ;
		}
		protected void ApplyDamage( BaseUnit target )
		{
			// 增加跳伤害跌价
			hitInfo.hitValue *= hitValueFactorPerJump ;
			target.battle.GetHit( hitInfo ) ;
#region hit effect	============================================================
			if( hitEffect != null )
			{
				// If the target has an effect component and its cooldown check for this prefab
				// with a 2 second window fails, only the visual is skipped. The damage has already
				// been applied above.
				float effectCdTime = 2;
				if( target.effectCom && false == target.effectCom.CheckCustomEffectCD( hitEffect.gameObject , effectCdTime ) )
				{
					return ;
				}
				GameObject hiteffobj = PoolUtil.InstantiateWithPool( hitEffect.gameObject , target.transform.position , hitEffect.transform.rotation ) ;
				if( hiteffobj != null )
				{
					EffectBase effectBase = hiteffobj.GetComponent<EffectBase>();
					effectBase.AttachToObject( target.gameObject ) ;
					effectBase.Play() ;
				}
			}
#endregion 			===================================================================
		}
		// 获取下一个目标unit
		protected override BaseUnit nextTargetUnit {
			get {
				if( null == prePoint )
				{
					return null ;
				}
				// Candidates are enemies of the cached sender tag within maxJumpRange of the
				// previous point. Filtered units are removed, the rest are sorted with
				// SortByDistanceToPreTarget, and the first entry is taken.
				UnitManager.GetEnemyUnitsInCircle( prePoint.transform.position , maxJumpRange , senderTagCache , ref searchResult ) ;
				searchResult.RemoveAll(TargetFilter);
				if( searchResult.Count == 0 )
				{
					return null ;
				}
				searchResult.Sort(SortByDistanceToPreTarget) ;
				return searchResult[0] ;
			}
		}
		// TargetFilter可能会被其他类使用, 因此将这个函数抽象出来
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
				hitInfo.hitValue = damage ;
			}
			hitInfo.damageSource = damageSource ;
			hitInfo.hitBuff = hitBuff ;
			firstTarget.battle.GetHit( hitInfo ) ;
			senderTagCache = sender.Tag ;
		}
		public void Init( BaseUnit firstTarget , HitInfo info , string senderTag )
		{
			if( null == firstTarget || null == info ) return ;
			// The caller's HitInfo is used by reference and as given, so the damage, damageSource
			// and useSenderDamage fields do not apply, and per-jump scaling changes the caller's
			// object.
			Init( firstTarget ) ;
			hitInfo = info ;
			firstTarget.battle.GetHit( hitInfo ) ;
			senderTagCache = senderTag ;
		}

		protected override void CleanUp ()
		{
			// Only the tag cache is reset here. The hitInfo object stays and is refilled by the
			// next sender-based Init.
			senderTagCache = string.Empty ;
			base.CleanUp ();
		}
	}
}
