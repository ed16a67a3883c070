/*
 * Plain holder for one log text string; its constructor does nothing.
 */
using valriren;
using UnityEngine;

namespace valriren.GameServer
{
	public class DebugMessage
	{
    public DebugMessage()
    {
    }
		public string loginfo { get; set; }
	}
}
