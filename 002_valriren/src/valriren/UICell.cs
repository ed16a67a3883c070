/*
 * Base type for UI cells that each expose one button.
 */
using UnityEngine;

namespace valriren
{
	public abstract class UICell : MonoBehaviour 
	{
        public abstract UIButton CellButton { get; }
	}
}
