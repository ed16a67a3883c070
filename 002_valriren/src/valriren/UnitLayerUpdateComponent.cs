/*
 * Empty MonoBehaviour; it declares no fields or methods.
 */
using UnityEngine;

namespace valriren
{
    public class UnitLayerUpdateComponent : MonoBehaviour
    {
    }

}
