/*
 * An energy orb that travels along a random path from a corpse to an arms tree. When it arrives,
 * it restores the energy the tree computed for that corpse, spawns an optional hit effect and
 * returns itself to the pool. Every frame it also destroys itself if the tree is gone, dead or
 * inactive.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// 炮塔汲取尸体时的能量效果
	/// </summary>
	public class ArmsTreeObsorbEffect : RandomPathMoveObject
	{
		public float energy ;
		public Unit_ArmsTree armsTree ;
		public GameObject hitEffect ;
		public ArmsTreeObsorbEffect()
		{
		}
		public void ObsorbCorpse( Unit_ArmsTree tree , ElementCorpse corpse )
		{
			if( null == tree || null == corpse ) return ;
			armsTree = tree ;
			energy = tree.GetCorpseEnergy( corpse ) ;
			transform.position = corpse.transform.position ;
			this.Move( corpse.transform , tree.randomObsorbPoint ) ;
		}
		protected override void RealUpdate()
		{
			base.RealUpdate() ;
			if( null == armsTree || armsTree.battle.isDead || false == armsTree.gameObject.activeInHierarchy )
			{
				Destroy() ;
			}
		}
		protected override void OnMoveCompleted ()
		{
			if( null != armsTree && false == armsTree.battle.isDead && armsTree.gameObject.activeInHierarchy )
			{
				// Energy is granted only if the tree is still alive and active when the orb
				// arrives. Clearing the reference afterwards keeps the restore from happening
				// twice.
				armsTree.RestoreEnergy( energy ) ;
				armsTree = null ;
			}
			if( hitEffect )
			{
				GameObject eff = PoolUtil.InstantiateWithPool( hitEffect , transform.position ) ;
				if( eff ) eff.SetActive( true ) ;
			}
			Destroy() ;
		}
		protected void Destroy()
		{
			armsTree = null ;
			PoolUtil.DestroyWithPool( gameObject ) ;
		}
	}
}
