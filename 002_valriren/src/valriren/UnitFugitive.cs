/*
 * While enabled, makes the unit flee to m_target. Awake saves the invulnerable, sight and tactics
 * values and then overrides them. OnEnable issues a forced move, and Stop disables the component
 * so that OnDisable restores the saved values.
 */
using UnityEngine;
namespace valriren
{
	public class UnitFugitive : MonoBehaviour
	{
		public GameObject m_target;

		BattleComponent battle;
		float m_saveSearchRange;
		bool m_saveCanTactics;
		bool m_saveInvulnerable = true;
		void Awake()
		{
			battle = GetComponent<BattleComponent>();
			// Values are saved before they are overwritten so that OnDisable can put them back.
			m_saveInvulnerable = battle.isInvulnerable;
			m_saveSearchRange = battle.sightRange;
			m_saveCanTactics = battle.canTactics;
			battle.isInvulnerable = true;
			battle.sightRange = 0f;
			battle.canTactics = false;
		}
		
		void OnEnable()
		{
			// Each enable sends a new forced move to the target's current position.
			battle.unit.Command(new UnitCommand_ForceMove(m_target.transform.position));
		}

		public void Stop()
		{
			enabled = false;
		}

		void OnDisable()
		{
			battle.isInvulnerable = m_saveInvulnerable;
			battle.sightRange = m_saveSearchRange;
			battle.canTactics = m_saveCanTactics;
		}
		
	
	}
}
