/*
 * Data passed from MiniLevelMgr to the generator: map name, power ranges and three sets of named
 * positions.
 */
using UnityEngine;
using System;
namespace valriren
{
			public class MiniLvGenCfg
			{
			public string m_MapName ;
			public string m_AItype;
				
			public int[] m_defPowerRange;
			public int[] m_perDefBpRangeRate;
			public MiniLVPosSet m_PosSet;
			}
			
			[System.Serializable]
			public class MiniLVPosConfig
			{
				public string GO_ID;
				public Vector3 pos ;
				/// <summary>
				/// center is left out of EasyJson output; the generator writes center and value for
				/// sorting and weighted picking.
				/// </summary>
				[ZenneRex.EasyJson.EasyJsonExclude]
				public Vector3 center;
				public int value;
				public MiniLVPosConfig(){}
				public MiniLVPosConfig(MiniLVPosConfig _pos)
				{
					GO_ID = _pos.GO_ID;
					pos = _pos.pos;
				}
			}
			public class MiniLVPosSet
			{
				public MiniLVPosConfig[] ResCtrs;
				public MiniLVPosConfig[] DefBuildings;
				public MiniLVPosConfig[] UnitTeamPoints;
			}
}
