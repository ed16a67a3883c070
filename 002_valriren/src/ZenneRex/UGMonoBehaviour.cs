/*
 * Subclass of PvpSyncBehaviour that adds no members of its own.
 */
using UnityEngine;

namespace ZenneRex
{
	public class UGMonoBehaviour : PvpSyncBehaviour
	{
		
	}
}
