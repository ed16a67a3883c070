/*
 * Reads and adjusts a team leader's unit-training state. LeaderMilitaryData wraps one TeamLeader
 * and hands back its assigned, default and queued units as live references. From these it works
 * out time left, population and the diamond cost of finishing, and its SetDefault rewrites the
 * leader's defaults. MilitaryAssignmentData builds one wrapper per known leader, holds per-unit
 * level-up info and snapshots of unit and leader levels, and picks the training leader that
 * finishes first. Most properties are recomputed from the live data on every read.
 */
using System.Collections.Generic;
using UnityEngine;
using valriren;

namespace valriren
{
	public class LeaderMilitaryData
	{
		private TeamLeader m_leader;

		/// <summary>
		/// These are the leader's own dictionaries, not copies, so SetDefault's Clear and Add
		/// change the TeamLeader directly.
		/// </summary>
		public Dictionary<UnitIDEnum, int> m_curAssignedUnits
		{
			get
			{
				return this.m_leader.m_curAssignedUnits;
			}
		}

		public Dictionary<UnitIDEnum, int> m_defaultAssignedUnits
		{
			get
			{
				return this.m_leader.m_defaultAssignedUnits;
			}
		}

		public List<CreatingUnitInfo> m_creatingUnitsQueue
		{
			get
			{
				return this.m_leader.m_creatingUnits;
			}
		}

		/// <summary>
		/// The front of the queue is the unit now in training; None when the queue is empty.
		/// </summary>
		public UnitIDEnum CreatingUnit
		{
			get
			{
				UnitIDEnum result = UnitIDEnum.None;
				if (this.m_creatingUnitsQueue.Count > 0)
				{
					result = this.m_creatingUnitsQueue[0].m_unitID;
				}
				return result;
			}
		}

		public float CurUnitTimeLeft
		{
			get
			{
				float result = 0f;
				if (this.m_creatingUnitsQueue.Count > 0)
				{
					// Seconds left for the front entry only, clamped at 0 once its end time has
					// passed.
					result = Mathf.Max(0f, this.m_creatingUnitsQueue[0].m_endTime - ServerTimeMgr.GetServerTime());
				}
				return result;
			}
		}

		/// <summary>
		/// The last entry's end time is taken as the moment the whole queue finishes.
		/// </summary>
		public float TimeLeft
		{
			get
			{
				float result = 0f;
				if (this.m_creatingUnitsQueue.Count > 0)
				{
					float endTime = this.m_creatingUnitsQueue[this.m_creatingUnitsQueue.Count - 1].m_endTime;
					// Server time is rounded up first: with endTime 100 and server time 97.3 this
					// gives 100 - 98 = 2, while CurUnitTimeLeft gives 2.7.
					result = Mathf.Max(0f, endTime - Mathf.Ceil(ServerTimeMgr.GetServerTime()));
				}
				return result;
			}
		}

		/// <summary>
		/// Total training time for the front unit id is one unit's Time at its current level times
		/// the number of that id in the queue. For example, 3 queued with Time 20 gives 60,
		/// whatever progress has been made.
		/// </summary>
		public float TotleTime
		{
			get
			{
				if (this.CreatingUnit != UnitIDEnum.None)
				{
					UnitIDEnum creatingUnit = this.CreatingUnit;
					UnitLevelData unitLevelData = UnitLevelData.Get(creatingUnit, GameMgr.Data.unitData.GetUnitLevel(creatingUnit));
					// Uses the queued count of the unit in training only, not the assigned ones,
					// so an id missing from that dictionary cannot occur here.
					int num = this.m_creatingUnits[creatingUnit];
					return unitLevelData.Time * num;
				}
				return 0f;
			}
		}

		/// <summary>
		/// Counts queue entries by id into a new dictionary on every read; a queue [A, A, B] gives
		/// {A: 2, B: 1}.
		/// </summary>
		public Dictionary<UnitIDEnum, int> m_creatingUnits
		{
			get
			{
				Dictionary<UnitIDEnum, int> dictionary = new Dictionary<UnitIDEnum, int>();
				using (List<CreatingUnitInfo>.Enumerator enumerator = this.m_creatingUnitsQueue.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						CreatingUnitInfo current = enumerator.Current;
						if (dictionary.ContainsKey(current.m_unitID))
						{
							Dictionary<UnitIDEnum, int> dictionary2 = dictionary;
							Dictionary<UnitIDEnum, int> dictionary3 = dictionary2;
							UnitIDEnum unitIDEnum = current.m_unitID;
							UnitIDEnum key = unitIDEnum;
							dictionary3[unitIDEnum] = dictionary2[key] + 1;
						}
						else
						{
							dictionary.Add(current.m_unitID, 1);
						}
					}
				}
				return dictionary;
			}
		}

		/// <summary>
		/// A copy of the assigned counts, plus one for each queued entry, so the leader's
		/// dictionary is not changed. Assigned {A: 3} with queue [A, B] gives {A: 4, B: 1}.
		/// </summary>
		public Dictionary<UnitIDEnum, int> UnitsIfFinishedCreating
		{
			get
			{
				Dictionary<UnitIDEnum, int> dictionary = new Dictionary<UnitIDEnum, int>();
				using (Dictionary<UnitIDEnum, int>.KeyCollection.Enumerator enumerator = this.m_curAssignedUnits.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UnitIDEnum current = enumerator.Current;
						dictionary.Add(current, this.m_curAssignedUnits[current]);
					}
				}
				using (List<CreatingUnitInfo>.Enumerator enumerator2 = this.m_creatingUnitsQueue.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						CreatingUnitInfo current2 = enumerator2.Current;
						if (dictionary.ContainsKey(current2.m_unitID))
						{
							Dictionary<UnitIDEnum, int> dictionary2 = dictionary;
							Dictionary<UnitIDEnum, int> dictionary3 = dictionary2;
							UnitIDEnum unitIDEnum = current2.m_unitID;
							UnitIDEnum key = unitIDEnum;
							dictionary3[unitIDEnum] = dictionary2[key] + 1;
						}
						else
						{
							dictionary.Add(current2.m_unitID, 1);
						}
					}
				}
				return dictionary;
			}
		}

		/// <summary>
		/// Population as if the queue were done: assigned count times unit population, plus one
		/// unit's population per queue entry. With Population 2 for A, assigned {A: 3} and queue
		/// [A] gives 8.
		/// </summary>
		public int TargetPopulation
		{
			get
			{
				int num = 0;
				using (Dictionary<UnitIDEnum, int>.KeyCollection.Enumerator enumerator = this.m_curAssignedUnits.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UnitIDEnum current = enumerator.Current;
						UnitData uData = UnitData.Get(current);
						int num2 = this.m_curAssignedUnits[current] * uData.Population;
						num += num2;
					}
				}
				using (List<CreatingUnitInfo>.Enumerator enumerator2 = this.m_creatingUnitsQueue.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						CreatingUnitInfo current2 = enumerator2.Current;
						UnitData uData2 = UnitData.Get(current2.m_unitID);
						num += uData2.Population;
					}
				}
				return num;
			}
		}

		public int MaxPopulation
		{
			get
			{
				return this.m_leader.Population;
			}
		}

		/// <summary>
		/// Counts assigned units only; queued units are left out.
		/// </summary>
		public int CurPopulation
		{
			get
			{
				int num = 0;
				using (Dictionary<UnitIDEnum, int>.KeyCollection.Enumerator enumerator = this.m_curAssignedUnits.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UnitIDEnum current = enumerator.Current;
						UnitData uData = UnitData.Get(current);
						int num2 = this.m_curAssignedUnits[current] * uData.Population;
						num += num2;
					}
				}
				return num;
			}
		}

		public int AvailablePopulation
		{
			get
			{
				// This goes negative when the target population is above the leader's Population.
				return this.MaxPopulation - this.TargetPopulation;
			}
		}

		public bool isDefending
		{
			get
			{
				return this.m_leader.isDefend;
			}
		}

		/// <summary>
		/// True only when every projected unit count fits within the defaults and the defaults are
		/// not already an exact match. UnitsIfFinishedCreating is rebuilt on each access here.
		/// </summary>
		public bool DefaultAssignValid
		{
			get
			{
				bool result = true;
				using (List<UnitIDEnum>.Enumerator enumerator = UnitStaticData.GetAllUnits().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UnitIDEnum current = enumerator.Current;
						// Fails if a unit with a positive projected count has no default entry or
						// exceeds it. Projected {A: 4} with defaults {} or {A: 3} gives false.
						if (this.UnitsIfFinishedCreating.ContainsKey(current) && this.UnitsIfFinishedCreating[current] > 0 && (!this.m_defaultAssignedUnits.ContainsKey(current) || this.UnitsIfFinishedCreating[current] > this.m_defaultAssignedUnits[current]))
						{
							result = false;
							break;
						}
					}
				}
				if (result)
				{
					// Checks whether each default id appears in the projection with the same
					// count.
					bool flag = true;
					using (Dictionary<UnitIDEnum, int>.KeyCollection.Enumerator enumerator2 = this.m_defaultAssignedUnits.Keys.GetEnumerator())
					{
						while (enumerator2.MoveNext())
						{
							UnitIDEnum current2 = enumerator2.Current;
							if (this.UnitsIfFinishedCreating.ContainsKey(current2))
							{
								if (this.m_defaultAssignedUnits[current2] != this.UnitsIfFinishedCreating[current2])
								{
									flag = false;
									break;
								}
							}
							else
							{
								flag = false;
								break;
							}
						}
					}
					if (flag)
					{
						// An exact match counts as not valid: projected {A: 4} with defaults {A:
						// 4} gives false, while defaults {A: 5} gives true.
						result = false;
					}
				}
				return result;
			}
		}

		public int CostDiamond
		{
			get
			{
				// TimeLeft is rounded up to whole seconds before pricing, so 2.4 is charged as 3.
				int num = Mathf.Max(0, Mathf.CeilToInt(this.TimeLeft));
				return UtilDiamond.CostOfTime(num);
			}
		}

		public string LeaderName
		{
			get
			{
				return this.m_leader.name;
			}
		}

		public string LeaderDescription
		{
			get
			{
				return this.m_leader.description;
			}
		}

		public SkillIDEnum Skill
		{
			get
			{
				SkillIDEnum result = SkillIDEnum.None;
				if (this.m_leader.m_skill != null)
				{
					result = this.m_leader.m_skill.m_skillType;
				}
				return result;
			}
		}

		public string SkillName
		{
			get
			{
				// "NoSkill" is returned when the leader has no skill object.
				string result = "NoSkill";
				if (this.m_leader.m_skill != null)
				{
					result = this.m_leader.m_skill.Name;
				}
				return result;
			}
		}

		public string SkillDescription
		{
			get
			{
				string result = "NoSkill";
				if (this.m_leader.m_skill != null)
				{
					result = this.m_leader.m_skill.Description;
				}
				return result;
			}
		}

		public bool IsActived
		{
			get
			{
				return this.m_leader.IsActived;
			}
		}

		public LeaderMilitaryData(TeamLeader leader)
		{
			this.m_leader = leader;
		}

		/// <summary>
		/// Rebuilds the leader's defaults from the projected counts whenever DefaultAssignValid is
		/// false.
		/// </summary>
		public void SetDefault()
		{
			if (!this.DefaultAssignValid)
			{
				this.m_defaultAssignedUnits.Clear();
				using (List<UnitIDEnum>.Enumerator enumerator = UnitStaticData.GetAllUnits().GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						UnitIDEnum current = enumerator.Current;
						// A unit is kept only if it has a level entry above 0 and a positive
						// projected count. With projected {A: 4, B: 1} and B at level 0, the
						// result is {A: 4}.
						if (GameMgr.Data.unitData.m_unitLevel.ContainsKey(current) && GameMgr.Data.unitData.m_unitLevel[current].m_level > 0 && this.UnitsIfFinishedCreating.ContainsKey(current) && this.UnitsIfFinishedCreating[current] > 0)
						{
							this.m_defaultAssignedUnits.Add(current, this.UnitsIfFinishedCreating[current]);
						}
					}
				}
			}
		}
	}

	public class MilitaryAssignmentData
	{
		private AllTeamLeaderLevelData m_leadersData;

		/// <summary>
		/// One entry per leader that both the static leader list and the leader data contain; it is
		/// filled by ResetLeaderForce.
		/// </summary>
		public Dictionary<TeamLeaderID, LeaderMilitaryData> m_leadersForce;

		public Dictionary<UnitIDEnum, UnitLevelUpInfo> m_units;

		/// <summary>
		/// Unit levels copied by RefreshCurLevels; later level changes show up only after it runs
		/// again.
		/// </summary>
		public Dictionary<UnitIDEnum, int> m_allUnitsLevel;

		public Dictionary<TeamLeaderID, int> m_allLeadersLevel;

		public int LeaderEnumCount
		{
			get
			{
				return LeaderStaticData.GetEnumCount();
			}
		}

		public int MaxLeaderQueueCount
		{
			get
			{
				return LeaderStaticData.GetAllLeaders().Count;
			}
		}

		/// <summary>
		/// Leaders whose training queue is not empty. A new list is built from the leader data on
		/// every read.
		/// </summary>
		public List<TeamLeaderID> m_creatingUnitsleaders
		{
			get
			{
				List<TeamLeaderID> list = new List<TeamLeaderID>();
				using (Dictionary<TeamLeaderID, TeamLeader>.KeyCollection.Enumerator enumerator = this.m_leadersData.leaders.Keys.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						TeamLeaderID current = enumerator.Current;
						if (this.m_leadersData.leaders[current].m_creatingUnits.Count > 0)
						{
							list.Add(current);
						}
					}
				}
				return list;
			}
		}

		public bool isUnitsMaking
		{
			get
			{
				return this.m_creatingUnitsleaders.Count > 0;
			}
		}

		/// <summary>
		/// The order matters: m_units is filled first, then ResetLeaderForce builds the wrappers,
		/// then RefreshCurLevels takes the level snapshots. Add throws if GetAllUnits lists an id
		/// twice.
		/// </summary>
		public MilitaryAssignmentData(AllTeamLeaderLevelData leadersData)
		{
			this.m_leadersData = leadersData;
			this.m_leadersForce = new Dictionary<TeamLeaderID, LeaderMilitaryData>();
			this.m_allUnitsLevel = new Dictionary<UnitIDEnum, int>();
			this.m_allLeadersLevel = new Dictionary<TeamLeaderID, int>();
			this.m_units = new Dictionary<UnitIDEnum, UnitLevelUpInfo>();
			for (int i = 0; i < UnitStaticData.GetAllUnits().Count; i++)
			{
				UnitIDEnum unitIDEnum = UnitStaticData.GetAllUnits()[i];
				this.m_units.Add(unitIDEnum, new UnitLevelUpInfo(unitIDEnum));
			}
			this.ResetLeaderForce();
			this.RefreshCurLevels();
		}

		public TeamLeaderID GetFirstMakeDoneLeader(out float minTimeLeaf)
		{
			// If no leader is training, minTimeLeaf stays at float.MaxValue and the fixed default
			// id is returned.
			minTimeLeaf = float.MaxValue;
			TeamLeaderID result = TeamLeaderID.Amelia;
			for (int i = 0; i < this.m_creatingUnitsleaders.Count; i++)
			{
				TeamLeaderID teamLeaderID = this.m_creatingUnitsleaders[i];
				// Each training leader needs an entry in m_leadersForce; a missing key makes the
				// indexer throw.
				LeaderMilitaryData leaderMilitaryData = this.m_leadersForce[teamLeaderID];
				// The strict comparison keeps the earlier leader when two finish at the same time.
				if (minTimeLeaf > leaderMilitaryData.TimeLeft)
				{
					minTimeLeaf = leaderMilitaryData.TimeLeft;
					result = teamLeaderID;
				}
			}
			return result;
		}

		/// <summary>
		/// Replaces every wrapper, in the order of the static leader list, skipping leaders that
		/// the leader data lacks.
		/// </summary>
		public void ResetLeaderForce()
		{
			this.m_leadersForce.Clear();
			using (List<TeamLeaderID>.Enumerator enumerator = LeaderStaticData.GetAllLeaders().GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TeamLeaderID current = enumerator.Current;
					if (this.m_leadersData.leaders.ContainsKey(current))
					{
						LeaderMilitaryData value = new LeaderMilitaryData(this.m_leadersData.leaders[current]);
						this.m_leadersForce.Add(current, value);
					}
				}
			}
		}

		public void RefreshCurLevels()
		{
			// GameMgr.Data.GetCurData() is called before the unit and leader levels are read.
			GameMgr.Data.GetCurData();
			this.m_allUnitsLevel.Clear();
			using (Dictionary<UnitIDEnum, UnitLevelInfo>.KeyCollection.Enumerator enumerator = GameMgr.Data.unitData.m_unitLevel.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					UnitIDEnum current = enumerator.Current;
					this.m_allUnitsLevel.Add(current, GameMgr.Data.unitData.m_unitLevel[current].m_level);
				}
			}
			this.m_allLeadersLevel.Clear();
			using (Dictionary<TeamLeaderID, TeamLeader>.KeyCollection.Enumerator enumerator2 = GameMgr.Data.leaderData.leaders.Keys.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					TeamLeaderID current2 = enumerator2.Current;
					this.m_allLeadersLevel.Add(current2, GameMgr.Data.leaderData.leaders[current2].Level);
				}
			}
		}

		/// <summary>
		/// Applies each wrapper's SetDefault, so only leaders whose defaults are not valid get
		/// rewritten.
		/// </summary>
		public void SetDefault()
		{
			using (Dictionary<TeamLeaderID, LeaderMilitaryData>.KeyCollection.Enumerator enumerator = this.m_leadersForce.Keys.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					TeamLeaderID current = enumerator.Current;
					this.m_leadersForce[current].SetDefault();
				}
			}
		}

		public bool GetCurData()
		{
			return this.m_leadersData.GetCurData();
		}
	}
}
