/*
 * Shows an upgrade-available marker beside a building unit. Load attaches a loaded tip object to
 * the unit and calls Init right away, and Start relies on that for mUnit. Each frame the marker is
 * shown only when the unit is instantiated, has cache data, is Alive and the defense manager
 * reports it upgradeable. The tip destroys itself once the unit reaches its level limit.
 */
using UnityEngine;

namespace valriren
{
	public class UI_DB_UpgradeableTip : MonoBehaviour
	{
		public GameObject m_upTipGO;
		DefenseManager mDM;
		Vector2 mTileSize;
		bool bUp = false;

		BaseUnit mUnit;

		void Awake ()
		{	
			m_upTipGO.SetActive(false);
		}

		void Start ()
		{
			mDM = DefenseManager.Instance;
			mTileSize = Util2D.GetTileMap().data.tileSize;
			
			Vector3 pos = new Vector3(0, 0, 0);
			int gridRadius =  Mathf.Max(0, mUnit.gridRadius);
			float offset = gridRadius * mTileSize.x * 0.5f;
			// Places the tip half the grid width plus a quarter tile to the right: radius 2 with
			// 64-wide tiles gives 64 + 16 = 80.
			pos.x = offset + + mTileSize.x * 0.25f;

			transform.localPosition = pos;
		}

		void OnDestroy() {
		}

		void Update() {
			if (mUnit.IsLevelLimit) {
				Destroy(gameObject);
				return;
			}

			if (mDM) {
				if (!mUnit.HasInstantiated || mUnit.cacheData == null ||
				    mUnit.cacheData.state != DefenseBuildingState.Alive) {
						bUp = false;
				}else {	
					bUp = mDM.CheckLevelUpgradeable(mUnit);
				}
				// The XOR is true only when the shown state differs from bUp, so SetActive runs
				// only on changes.
				if (m_upTipGO.activeSelf ^ bUp) {
					m_upTipGO.SetActive(bUp);
				}
			}
		}

		void Init(BaseUnit unit) {
			mUnit = unit;
		}

		public static void Load(BaseUnit unit){
			GameObject go = UtilGO.Load(SiegeConfig.UIPrefab_DBUpgradeableTip);
			if (go) {
				// attach to unit.
				Transform t = go.transform;
				t.parent = unit.transform;
				t.localPosition = Vector3.zero;
				UI_DB_UpgradeableTip dutp = go.GetComponent<UI_DB_UpgradeableTip>();
				if (dutp) {
					dutp.Init(unit);
				}
			}
		}
	}
}
