/*
 * Draws an outpost's route as a ring of point markers attached to its building, and shows the team
 * leader and AI-command icons next to it. Bind parents the view to a building, copies the stored
 * route into the markers and shows the leader. Whenever that building is moved, the stored route
 * is applied again and point 0 is pinned to the new building position. The result is then written
 * back to the outpost data, the scene's command team and the defense manager. The Points property
 * converts between the marker transforms and the route list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace valriren
{
	public class UI_DB_OutpostPoints : MonoBehaviour {
		/// <summary>
		/// Index of the marker that ResetPoints places on the building's position.
		/// </summary>
		const int buildingPointIndex = 0;
		public GameObject m_leaderGO;
		public GameObject m_pointsGO;
		public tk2dSprite m_leaderBg;
		public tk2dSprite m_leaderIcon;
		public tk2dSprite m_aiIcon;
		Dictionary<TeamCommandType, string> mAiIcons;

		public UI_DB_OutpostPoint[] m_points = null;
		Building mBuilding;

		void Awake() {
			// Links each marker to the next one and the last back to the first, so with four
			// markers, 3 links to 0 and the route is closed.
			for (int i = 0, imax = m_points.Length; i < imax; i++) {
				m_points[i].LinkTo(
					m_points[(i+1)%imax]);
			}
			// OnDestroy removes this subscription through Destory.
			UI_TouchOnDefense.Instance.OnBuildingMoved += HandleOnBuildingMoved;
		}

		void Destory() {
			UI_TouchOnDefense.Instance.OnBuildingMoved -= HandleOnBuildingMoved;
		}

		void OnDestroy() {
			Destory();
		}

		void Start()
		{
		}

		public void Bind(Building b) {
			mBuilding = b;
			this.transform.parent = b.transform;
			this.transform.localPosition = Vector3.zero;

			Points = mBuilding.cacheData.outpost.route;
			// Show(false) also runs ResetPoints, so binding pins point 0 to the building and
			// stores the route right away.
			Show(false);
			SetLeader(mBuilding.cacheData.outpost);
		}

		void HandleOnBuildingMoved(BaseUnit b)
		{
			// Only the bound building matters; moves of other units are ignored.
			if (b == mBuilding) {
				// The stored route is applied first so that ResetPoints moves only point 0 to the
				// building's new position before saving. The team reset and the server request
				// then see the updated points.
				Points = mBuilding.cacheData.outpost.route;
				ResetPoints();

				// update outpost data.
				LevelSingleton<DefenseSceneManager>.Instance.ResetCommandTeam(
					mBuilding.cacheData.outpost.teamLeaderId, Points);
				DefenseManager.Instance.ChangeOutpostTeamRequest(
					mBuilding.cacheData.outpost);
			}
		}

		public void Show(bool b) {
			m_pointsGO.SetActive(b);
			ResetPoints();
		}

		/// <summary>
		/// Does nothing before Bind. After Bind, point 0 is set to the building's world position
		/// and the full marker list replaces the outpost's stored route.
		/// </summary>
		void ResetPoints() {
			if (mBuilding) {
				m_points[buildingPointIndex].SetPosition(
					mBuilding.transform.position);
				mBuilding.cacheData.outpost.route = Points;
			}
		}

		public void SetPosition(int i, Vector2 pos) {
			m_points[i].SetPosition((Vector3)pos);
		}

		/// <summary>
		/// Finds the marker by reference; a marker that is not in m_points is ignored.
		/// </summary>
		public void SetPosition(UI_DB_OutpostPoint p, Vector2 pos) {
			for (int i = 0, imax = m_points.Length; i < imax; i++) {
				if (m_points[i] == p) {
					m_points[i].SetPosition((Vector3)pos);
					break;
				}
			}
		}

		/// <summary>
		/// The getter reads world positions and drops z. The setter writes entry i to marker i with
		/// z 0, so the list must not have more entries than m_points, and markers past its end keep
		/// their old positions.
		/// </summary>
		public List<Vector2> Points {
			get {				
				List<Vector2> Ps = new List<Vector2>();
				for (int i = 0, imax = m_points.Length; i < imax; i++ ){
					Ps.Add(m_points[i].transform.position);
				}
				return Ps;
			}
			set {
				List<Vector2> Ps = value;
				for (int i = 0, imax = Ps.Count; i < imax; i++){
					SetPosition(i, Ps[i]);
				}
			}
		}

		public void SetLeader(OutpostTeam opt) {
			SetLeader(
				DefenseManager.Instance.GetTeamLeader(
					opt.teamLeaderId),
				opt.command
			);
		}

		public void SetLeader(TeamLeader tl, TeamCommandType cmdType) {
			SetLeader(tl);	
			SetAIType(cmdType);
		}

		public void SetLeader(TeamLeader tl) {
			// A null leader hides the whole leader group instead of clearing the icon.
			if (tl == null) {
				m_leaderGO.SetActive(false);
			}else {
				m_leaderIcon.SetSprite(tl.Tk2dSpriteName);
				m_leaderGO.SetActive(true);
			}
		}

		public void SetAIType(TeamCommandType cmdType) {
			// Builds the icon map once. Only Patrol, ForceMove and AreaDefend are in it, so any
			// other command type makes the lookup throw.
			if (mAiIcons == null) {
				mAiIcons = new Dictionary<TeamCommandType, string>();
				mAiIcons.Add(TeamCommandType.Patrol, "icon_patrol");
				mAiIcons.Add(TeamCommandType.ForceMove, "icon_assist");
				mAiIcons.Add(TeamCommandType.AreaDefend, "icon_defend");
			}

			m_aiIcon.SetSprite(mAiIcons[cmdType]);
		}

		/// <summary>
		/// Returns the component on the object that UtilGO.Load gives back, or null when loading
		/// gives no object.
		/// </summary>
		public static UI_DB_OutpostPoints Create()
		{
			GameObject prefab = UtilGO.Load(SiegeConfig.UIPrefab_Outpost);
			if (prefab) {
				UI_DB_OutpostPoints ui = prefab.GetComponent<UI_DB_OutpostPoints>();
				return ui;
			}
			return null;
		}
	}
}
