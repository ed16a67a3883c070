using UnityEngine;
using ZenneRex.Pvp;

namespace valriren
{
	public class UnitSearchAgent : MonoBehaviour
	{
		[HideInInspector]
		public UnitSearch unitSearch = new UnitSearch(null);
	}
}
