/*
 * Scene component that turns a generated layout into spawned objects under three point roots:
 * resource centers, defense points and unit points. A caller stores a partial result with
 * SetLevelData. Start regenerates the full layout from its Mighty, Seed and MapID, using positions
 * read from the roots' children, then clears earlier spawns and creates the resource center,
 * buildings and teams. Spawned objects are parented by finding a child whose name matches each
 * point's GO_ID. MapShow does the same from the test fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
	public class MiniLevelMgr : MonoBehaviour {
		[Header("---以下为测试使用，不需要策划配置---")]
		public string m_MapName;

		public string m_TestMapID;
		public int m_TestMighty;
		public int m_TestRandomSeed;

		[Header("---以下为策划策划内容---")]

		public int[] m_defPowerRange;
		public int[] m_perDefBpRangeRate;

		[Header("---以下内容不需要修改---")]
		public Transform m_ResCenterListRoot;
		public Transform m_DefTranListRoot;
		public Transform m_UnitTranListRoot;

		/// <summary>
		/// Static, so it persists until OnDestroy; SetLevelData must run before this component's
		/// Start, or Start logs an error.
		/// </summary>
		private static MiniLVResultConfig m_lvcfg = null;
		// Use this for initialization
		void Start () {
			this.transform.localPosition = Vector3.zero;
			if(true == Application.isPlaying)
			{
				if(m_lvcfg != null){
					m_lvcfg=  MiniLevelGenerator.RandomPVEMiniLevelCfg( m_lvcfg.Mighty , m_lvcfg.Seed , RandomPVELevelData.Get(m_lvcfg.MapID) , CurrentGenCfg() );
					MapClear();
					CreateMiniLevel( m_lvcfg );
				}else{
					UniLog.LogError("Do not have valid MiniLVResultConfig.");
				}

			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		void OnDestroy()
		{
			m_lvcfg = null;
		}

		/// <summary>
		/// Edit mode only: renames the direct children of each root in order and gives each a typed
		/// MiniUnitPoint; the root and deeper descendants are skipped.
		/// </summary>
		void OnDrawGizmosSelected()
		{
			if(Application.isPlaying != true)
			{
				int index = 1;
				foreach(Transform tran in m_ResCenterListRoot.GetComponentsInChildren<Transform>())
				{
					if(tran == m_ResCenterListRoot || tran.parent != m_ResCenterListRoot)
						continue;
					tran.name = "ResPoint" + index++;
					if(tran.GetComponent<MiniUnitPoint>() == null)
					{
						var gs = tran.gameObject.AddComponent<MiniUnitPoint>();
						gs.m_PointType = MUPType.EN_Res;
					}
				}

				index = 1;
				foreach(Transform tran in m_DefTranListRoot.GetComponentsInChildren<Transform>())
				{
					if(tran == m_DefTranListRoot || tran.parent != m_DefTranListRoot)
						continue;
					tran.name = "DefPoint" + index++;
					if(tran.GetComponent<MiniUnitPoint>() == null)
					{
						var gs = tran.gameObject.AddComponent<MiniUnitPoint>();
						gs.m_PointType = MUPType.EN_Def;
					}
				}

				index = 1;
				foreach(Transform tran in m_UnitTranListRoot.GetComponentsInChildren<Transform>())
				{
					if(tran == m_UnitTranListRoot || tran.parent != m_UnitTranListRoot)
						continue;
					tran.name = "UnitPoint" + index++;
					if(tran.GetComponent<MiniUnitPoint>() == null)
					{
						var gs = tran.gameObject.AddComponent<MiniUnitPoint>();
						gs.m_PointType = MUPType.EN_Unit;
					}
				}
			}
		}


		public static void SetLevelData( MiniLVResultConfig _cfg)
		{
			m_lvcfg = _cfg;
		}

		/// <summary>
		/// Builds a fresh config on each call. The int arrays are cloned and positions are re-read,
		/// so the generator's in-place sorting never touches these fields or the transforms.
		/// </summary>
		private MiniLvGenCfg CurrentGenCfg()
		{
			MiniLvGenCfg genCfg = new MiniLvGenCfg();
			genCfg.m_MapName = m_MapName;
			genCfg.m_defPowerRange = (int[])m_defPowerRange.Clone();
			genCfg.m_perDefBpRangeRate = (int[])m_perDefBpRangeRate.Clone();
			genCfg.m_PosSet = GenPosSet();
			return genCfg;
		}

		private MiniLVPosSet  GenPosSet()
		{	
			MiniLVPosSet posSet = new MiniLVPosSet();
			posSet.DefBuildings = GenPosArray( m_DefTranListRoot );
			posSet.ResCtrs = GenPosArray( m_ResCenterListRoot );
			posSet.UnitTeamPoints = GenPosArray( m_UnitTranListRoot );
			return posSet;
		}

		/// <summary>
		/// One entry per direct child in hierarchy order, with the child's world position and its
		/// name as GO_ID.
		/// </summary>
		private MiniLVPosConfig [] GenPosArray( Transform root )
		{
			int len = root.childCount;
			MiniLVPosConfig[] posArr = new MiniLVPosConfig[ len ];
			for (int i = 0; i < len; i++) 
			{
				var child = root.GetChild(i);
				MiniLVPosConfig cfg = new MiniLVPosConfig ( );
				cfg.GO_ID = child.name ;
				cfg.pos = child.position;
				posArr[i] = cfg;
			}
			return posArr;
		}


		private void CreateMiniLevel( MiniLVResultConfig _cfg )
		{
			CreateResCenter( _cfg.ResCenter.lv , _cfg.ResCenter.ID , _cfg.ResCenter.posCfg );
			for(int i = _cfg.Buildings.Length ,j = 0 ; j < i;j++)
			{
				MiniLVUnitConfig item = _cfg.Buildings[j];
				CreateBuilding(  item.lv , item.ID , item.posCfg );
			}
			
			for(int i = _cfg.Teams.Length ,j = 0 ; j < i;j++)
			{
				CreateTeam( _cfg.Teams[j] );
			}
		}
		private void CreateResCenter( int lv ,UnitIDEnum ID, MiniLVPosConfig poscfg )
		{
			Vector3 pos = poscfg.pos;
			BaseUnit Building = UtilUnit.Create(ID,PlayerTag.PlayerAI.ToString());
			Building.level = lv;
			// Looks up the point by GO_ID, so the lookup depends on point names being distinct, as
			// the renaming in OnDrawGizmosSelected makes them.
			Building.transform.parent = m_ResCenterListRoot.FindChild( poscfg.GO_ID );
			Building.transform.position = pos;
			Building.HasInstantiated = true;
		}

		private void CreateBuilding( int lv ,UnitIDEnum ID, MiniLVPosConfig poscfg )
		{
			Vector3 pos = poscfg.pos;
			// Buildings are flattened to z 0; the resource center keeps its z.
			pos.z = 0;
			BaseUnit Building = UtilUnit.Create(ID,PlayerTag.PlayerAI.ToString());
			Building.level = lv;
			Building.transform.parent = m_DefTranListRoot.FindChild( poscfg.GO_ID );
			Building.transform.position = pos;
			Building.HasInstantiated = true;

			
		}

		/// <summary>
		/// Builds a team from its first unit's point and id, with the list length as the member
		/// count, by attaching a TeamInitCommand set to AreaDefend. Levels are then copied pairwise
		/// by index, and a size mismatch only logs a warning. Null or empty teams are skipped.
		/// </summary>
		private void CreateTeam( MiniLVTeamConfig cfg )
		{
			if(cfg == null || cfg.UnitList == null || cfg.UnitList.Length <= 0)	
				return;

			Transform configTran = m_UnitTranListRoot;
			Transform test = configTran.FindChild( cfg.UnitList[0].posCfg.GO_ID );

			TeamInitCommand mCmd = test.gameObject.AddComponent<TeamInitCommand>();
			TeamInitData mCmdData = new TeamInitData();
			mCmdData.m_points = new List<Vector2>();
			var pos =cfg.UnitList[0].posCfg.pos; 
			mCmdData.m_points.Add(new Vector2(pos.x , pos.y));
			mCmdData.m_teammembers = new Dictionary<UnitIDEnum, int>();
			mCmdData.m_teammembers.Add(cfg.UnitList[0].ID, cfg.UnitList.Length);
			mCmdData.m_command = TeamCommandType.AreaDefend;
			mCmd.tag = PlayerTag.PlayerAI.ToString();
			mCmdData.position = cfg.UnitList[0].posCfg.pos;
			mCmd.SetByTeamInitData(mCmdData);
			
			var teamMemebers = mCmd.GetTeamMembers();

			// When the command reports no members, the point's children are used as the members.
			if(teamMemebers == null)
			{
				int iter = test.childCount;
				teamMemebers = new List<Unit>(iter);
				for(int i = 0 ; i < iter ; i++)
				{
					teamMemebers.Add(test.GetChild(i).GetComponent<Unit>());
				}
			}
			
			for(int i = 0 ; i < teamMemebers.Count && i < cfg.UnitList.Length; i ++)
			{
				teamMemebers[i].level = cfg.UnitList[i].lv;
			}
	

			if(teamMemebers.Count != cfg.UnitList.Length)
			{
				if(teamMemebers.Count < cfg.UnitList.Length)
				{
					UniLog.LogWarning("Team member less than config");
				}else
				{
					UniLog.LogWarning("Team member more than config");
				}
			}
		}
		/// <summary>
		/// Destroys the children of every MiniUnitPoint in this hierarchy, which removes the
		/// objects spawned at the points.
		/// </summary>
		public void MapClear()
		{

			foreach(MiniUnitPoint mtran in transform.GetComponentsInChildren<MiniUnitPoint>())
			{
				NGUITools.DestroyChildren(mtran.transform);
			}
		}
		
		public void MapShow()
		{
			MapClear();
			MiniLVResultConfig cfg=  MiniLevelGenerator.RandomPVEMiniLevelCfg( m_TestMighty , m_TestRandomSeed , RandomPVELevelData.Get(m_TestMapID) , CurrentGenCfg() );
			CreateMiniLevel(cfg);
		}

			
			

	
	}
}
