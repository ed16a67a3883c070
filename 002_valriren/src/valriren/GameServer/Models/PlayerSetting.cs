/*
 * Data record that holds the player's tutorial setting as one string.
 */
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class PlayerSetting
	{
	public PlayerSetting()
	{
	}
	public string tutorial { get; set; }
	}
}
