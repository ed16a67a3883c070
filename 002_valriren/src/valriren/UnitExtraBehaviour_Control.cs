/*
 * Keeps a unit out of tactics and tinted with m_color from start until its condition fires. When
 * it does, Execute turns tactics back on, clears invulnerability, resets the sprite to white and
 * removes this component.
 */
using UnityEngine;
namespace valriren
{
	[DisallowMultipleComponent]
	public class UnitExtraBehaviour_Control : UnitExtraBehaviour
	{
		//effect when disable tactics
		public Color m_color;
		tk2dSprite m_sprite;

		protected tk2dSprite m_spriteComponent;

	    public override void OnStart()
	    {
	        // Start applies the disabled state by running Cancel.
	        Cancel();
	    }

	    protected override void CheckComponents()
		{
			base.CheckComponents();
			if(m_spriteComponent == null)
			{
				m_spriteComponent = GetComponent<tk2dSprite>();
			}
		}

		public override void Execute()
		{
			if(m_BattleComponent == null)
				return;
			
			m_BattleComponent.canTactics = true;
			m_BattleComponent.isInvulnerable = false;

			if(m_spriteComponent)
			{
				m_spriteComponent.color = Color.white;
			}
			// Only this component is destroyed, so the restored state stays in place.
			Destroy(this);
		}
		
		public override void Cancel()
		{
			if(m_BattleComponent == null)
				return;
			
			m_BattleComponent.canTactics = false;
			if(m_spriteComponent)
			{
				m_spriteComponent.color = m_color;
			}
		}
	}
}
