/*
 * Component that holds a UnitSearch, which is hidden in the Inspector.
 */
using UnityEngine;

namespace valriren
{
	public class UnitSearchAgent : MonoBehaviour
	{
		[HideInInspector]
		public UnitSearch unitSearch = new UnitSearch(null);
	}
}
