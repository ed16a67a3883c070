/*
 * CachedRuinInfo is a serializable record of a ruin id and tile coordinates, built from a live
 * ruin, a server model or raw values. LevelElement_Ruin loads its cost list, radius, required
 * level and sprite from RuinData for its ID, and sizes its box collider to the sprite. It reports
 * itself through OnRuinChanged on Start. Selecting it opens a clean-up dialog that uses the first
 * cost entry. Confirming removes it through DefenseManager, reports the removal and destroys the
 * object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using valriren.UI;

namespace valriren
{
    [Serializable]
    public class CachedRuinInfo
    {
        public int x;
        public int y;
        public RuinIDEnum id;

        public CachedRuinInfo()
        {
            x = 0;
            y = 0;
            id = RuinIDEnum.None;
        }

        public CachedRuinInfo(RuinIDEnum id, int x, int y)
        {
            this.id = id;
            this.x = x;
            this.y = y;
        }

        public CachedRuinInfo(LevelElement_Ruin ruin)
        {
            id = ruin.ID;
            x = ruin.x;
            y = ruin.y;
        }

        public CachedRuinInfo(valriren.GameServer.Models.Ruin r)
        {
            // The server's integer id is cast straight to the enum.
            id = (RuinIDEnum)r.id;
            x = r.x;
            y = r.y;
        }
    }

    public class LevelElement_Ruin : MonoBehaviour
    {
        /// <summary>
        /// Raised with true on Start and false on removal; the empty default lets it be invoked
        /// with no subscribers.
        /// </summary>
        public System.Action<LevelElement_Ruin, bool> OnRuinChanged = (a, b) => {};

        private tk2dSprite m_sprite;
        private BoxCollider m_collider;
        [SerializeField]
        protected RuinIDEnum m_id;
        private List<int> m_cost = new List<int>();
        private int m_levelRequired = 1;
        private int m_radius = 1;

        private int mTileX;
        private int mTileY;
        private CostData mCostData;

        private void Awake()
        {
        }

        private void Start()
        {
            LoadDataFromConfig();
            OnRuinChanged(this, true);
        }

        void OnDestroy()
        {
            // Subscribers are dropped on destroy; HandleOnConfirm reports the removal before
            // calling Destroy.
            OnRuinChanged = null;
        }

        private void LoadDataFromConfig()
        {
            var data = RuinData.Get(ID);
            // The list is reused and cleared, so reloading through the ID setter does not append
            // costs twice.
            if(m_cost == null)
                m_cost = new List<int>();
            else m_cost.Clear();
            if (data != null)
            {
                m_cost.AddRange(data.Cost);
                m_radius = data.Radius;
                m_levelRequired = data.BBLevel;

                // Components are looked up lazily because the ID setter can run this before Start.
                if (m_sprite == null)
                    m_sprite = GetComponent<tk2dSprite>();
                if (m_sprite)
                {
                    m_sprite.SetSprite(data.SpriteName);
                    if (m_collider == null)
                        m_collider = GetComponent<BoxCollider>();
                    if (m_collider)
                        m_collider.size = m_sprite.GetBounds().size;
                }
            }
            else
            {
                // When no data is found, the cost list stays empty and radius and level keep their
                // previous values.
                UniLog.LogError(string.Format("data[{0}] not found in csv config.", ID));
            }
        }

        public void OnSelected()
        {
            UniLog.Log(string.Format("LevelElement_Ruin.OnSelected @[{0}, {1}]", mTileX, mTileY));
            // Cost data is built when the ruin is selected and kept for the confirm handler.
            mCostData = UI_DB_CostRes.GetData(m_cost);
            UI_AlertCleanRuin.Show(ID,
                new RuinCleanCondition(ResourceType.Crystal, m_cost[0], m_levelRequired),
                HandleOnConfirm, HandleOnNo);
        }

        private void HandleOnConfirm(int diamond)
        {
            UniLog.Log(string.Format("LevelElement_Ruin.HandleOnConfirm @[{0}, {1}]", mTileX, mTileY));
            // The diamond amount comes from the dialog and is passed on unchanged.
            DefenseManager.Instance.RemoveRuin(this, mCostData, m_cost, diamond);
            OnRuinChanged(this, false);
            Destroy(gameObject);
        }

        private void HandleOnNo()
        {
            UniLog.Log(string.Format("LevelElement_Ruin.HandleOnNo @[{0}, {1}]", mTileX, mTileY));
        }

        /// <summary>
        /// Setting ID reloads the config data and sprite at once.
        /// </summary>
        public RuinIDEnum ID { get { return m_id; } set { m_id = value; LoadDataFromConfig(); } }
        public int LevelRequired { get { return m_levelRequired; } }
        /// <summary>
        /// Returns 0 when no cost was loaded.
        /// </summary>
        public int Cost { get { return m_cost != null && m_cost.Count > 0 ? m_cost[0] : 0; } }
        public int Radius { get { return m_radius; } }
        public int x { get { return mTileX; } set { mTileX = value; } }
        public int y { get { return mTileY; } set { mTileY = value; } }
		public int r { get { return m_radius; } }
		public static LevelElement_Ruin Load()
		{
			// Loads the prefab from the given resource path.
			return UtilGO.Load<LevelElement_Ruin>("LevelElement/LevelElement_Ruin");
		}
    }
}
