/*
 * Holds one GuideBoardDirection value on a game object, settable in the inspector.
 */
using UnityEngine;

namespace valriren
{
    public class GuideBoardConfig : MonoBehaviour
    {
        public GuideBoardDirection m_direction;
    }
}
