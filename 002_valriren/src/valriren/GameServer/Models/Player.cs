/*
 * Whole player state as one data record: identity, level and experience, currencies, resource
 * list, next invasion time, and lists of team leaders, units, opponents, bases, lands, skills,
 * traps, and attack and defence messages. ResetDataResponse and UnderAttackFinished both carry it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace valriren.GameServer.Models
{
	public class Player
	{
	public Player()
	{
	}
	public string id { get; set; }
	public string name { get; set; }
	public int level { get; set; }
	public int exp { get; set; }
	public int diamond { get; set; }
	public int medal { get; set; }
	public List<int> resources { get; set; }
	public DateTime nextInvasion { get; set; }
	public List<TeamLeader> teamLeaders { get; set; }
	public List<UnitInfo> units { get; set; }
	public List<Opponent> opponents { get; set; }
	public Levels levels { get; set; }
	public List<Base> bases { get; set; }
	public List<Land> lands { get; set; }
	public List<PlayerSkillInfo> playerSkills { get; set; }
	public List<TrapInfo> traps { get; set; }
	public PlayerSetting playerSetting { get; set; }
	public List<AttackMessage> attackMessage { get; set; }
	public List<DefenceMessage> defenceMessage { get; set; }
	}
}
