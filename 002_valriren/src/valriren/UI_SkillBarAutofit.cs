/*
 * On Start, moves the skill bar to the m_positions entry for the local player's skill count minus
 * one, capped at the last entry. For example, three skills use entry 2, and zero skills leave it
 * in place.
 */
using UnityEngine;
using valriren;

namespace valriren
{
    public class UI_SkillBarAutofit : MonoBehaviour
    {
        public Vector3[] m_positions;

        private void Start()
        {
            Player player = PlayerManager.localPlayer;

            if ( player )
            {
                int n = Mathf.Min( player.avaliableSkills.Count - 1, m_positions.Length - 1 );
                if ( n >= 0 && n < m_positions.Length )
                {
                    gameObject.transform.localPosition = m_positions[ n ];
                }
            }
        }
    }
}
