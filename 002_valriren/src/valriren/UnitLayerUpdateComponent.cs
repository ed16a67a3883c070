using UnityEngine;
using ZenneRex.Pvp;

namespace valriren
{
    public class UnitLayerUpdateComponent : MonoBehaviour
    {
    }

}
