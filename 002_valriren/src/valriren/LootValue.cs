/*
 * A struct holding an int, a float and a string; a default instance holds 0, 0f and null.
 */
using LitJson;
using UnityEngine;

namespace valriren
{
	public struct LootValue{
		public int iv;
		public float fv;
		public string sv;
	}
} // namespace valriren
