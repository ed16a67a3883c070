/*
 * Builds the achievement screen. UI_Achievement is a lazily loaded singleton: show reparents and
 * scales it, sets up a wrapped scroll list once, then refreshes the totals and an achievement
 * cache that lists uncompleted entries first. The wrap content asks for rows by negative real
 * index. OnInitializeItem maps each index to an achievement, and setItemData turns its three
 * phases into RewardValue entries for a UI_AchievItem row. The row keeps a copy of these entries,
 * so its phase buttons can switch the reward shown without going back to the manager.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace valriren {

	public class UI_AchievItem:MonoBehaviour {
		
		public UILabel m_AchievName;

        public UILabel m_Exp;
        public UILabel m_Dm;

        public UILabel m_AchiP;

		public UILabel m_Desc;
        public Transform m_MAX;

        public GameObject[] m_PhaseBTs;

        public UISlider m_Progress;
		
		private int m_listid;

        /// <summary>
        /// Holds a copy of the three phase rewards from InitVal so the phase handlers can show them
        /// again. CopyTo starts at index 0, so the source must fit in three entries; setItemData
        /// passes exactly three.
        /// </summary>
        private RewardValue[] m_Rewards = new RewardValue[3];
		
		// Use this for initialization
		void Start ()
		{
			
		}
		
		// Update is called once per frame
		void Update ()
		{
			
		}

        public void SetFont(UnityEngine.Font _font)
        {
            if(_font == null)
            {
                return;
            }
            m_Desc.trueTypeFont = _font;
        }
		public int listID{
			get{ return m_listid;}
		}

		/// <summary>
		/// medal selects the current phase. Its reward, description and progress are shown, and
		/// buttons up to and including it are activated. ProcessText runs first so that the name's
		/// width reflects the new text before it is used for positioning.
		/// </summary>
		public void InitVal(string name, int medal, ref RewardValue[] _Rewards, int _listid)
		{
			m_listid 		= _listid;
			m_AchievName.text 		= name;
			m_AchievName.ProcessText ();

            m_Desc.text   	= _Rewards[medal].desc;
            m_Desc.ProcessText();
            
            m_Dm.text = _Rewards[medal].dm;
            m_AchiP.text = _Rewards[medal].achip;

            setMedals(medal);
            setProgress(_Rewards[medal].progress);

            //calc the text offset
            m_AchievName.transform.localPosition = new Vector3(m_AchievName.width / 2f - 0.5f, 0f, 0f);
            showMAX(_Rewards[medal].progress,m_AchievName.width / 2f);

            _Rewards.CopyTo(m_Rewards, 0);

		}

        /// <summary>
        /// The phase handlers change the reward, description and progress but leave the medal
        /// buttons, the name and the MAX marker as they are.
        /// </summary>
        public void OnShowPhase0()
        {
            m_Dm.text = m_Rewards[0].dm;
            m_AchiP.text = m_Rewards[0].achip;
            m_Desc.text = m_Rewards[0].desc;
            setProgress(m_Rewards[0].progress);
            UniLog.Log("OnShowPhase0{" + m_Rewards[0].exp + "|" + m_Rewards[0].dm + "|" + m_Rewards[0].achip + "}");
        }

        public void OnShowPhase1()
        {
            m_Dm.text = m_Rewards[1].dm;
            m_AchiP.text = m_Rewards[1].achip;
            m_Desc.text = m_Rewards[1].desc;
            setProgress(m_Rewards[1].progress);
            UniLog.Log("OnShowPhase1{" + m_Rewards[1].exp + "|" + m_Rewards[1].dm + "|" + m_Rewards[1].achip + "}");
        }

        public void OnShowPhase2()
        {
            m_Dm.text = m_Rewards[2].dm;
            m_AchiP.text = m_Rewards[2].achip;
            m_Desc.text = m_Rewards[2].desc;
            setProgress(m_Rewards[2].progress);
            UniLog.Log("OnShowPhase2{" + m_Rewards[2].exp + "|" + m_Rewards[2].dm + "|" + m_Rewards[2].achip + "}");
        }
        /// <summary>
        /// Activates buttons 0..index and deactivates the rest of the three; with index 1, buttons
        /// 0 and 1 show and button 2 hides. index must be 0 to 2, and m_PhaseBTs needs three
        /// entries.
        /// </summary>
        private void setMedals(int index)
        {
            for (int i = 0; i <= index; ++i)
                m_PhaseBTs[i].SetActive(true);
            for (int i = index + 1; i < 3; ++i)
                m_PhaseBTs[i].SetActive(false);
        }

        private void setProgress(float val)
        {
            m_Progress.value = val;
        }

        /// <summary>
        /// MAX appears only when progress exceeds 0.99. It is placed 50 units right of shift, which
        /// InitVal passes as half the name width.
        /// </summary>
        private void showMAX(float progress,float shift)
        {
            if (progress > 0.99f)
            {
                m_MAX.localPosition = new Vector3(shift + 50f, 0f,0f);
                m_MAX.gameObject.SetActive(true);
            }
            else
            {
                m_MAX.gameObject.SetActive(false);
            }
        }
	};
	
	public class UI_Achievement : MonoBehaviour {
	
		public UILabel m_uiAchievPercent;
		public UILabel m_uiAchievPoints;
		public UnityEngine.Font CHFont;

        public UIAchivWrapContent scrolwrapcontent;
		public GameObject m_DownButton;
        public UIScrollView m_scview;

        /// <summary>
        /// Caps how many row objects Init creates. When there are more achievements than this,
        /// OnInitializeItem rebinds the existing rows to cover them.
        /// </summary>
        public int m_MAXItemNum = 4;
		private AchievementManager m_achvManager;
        private static GameObject m_Item_Prefab;

        //Achievement Data
        private string Item_prefix = "AchivItem_";
        /// <summary>
        /// Achievement items keyed by numeric ID. cacheAchivOrder keeps the IDs in first-seen order
        /// so a row position can be mapped to an item.
        /// </summary>
        Dictionary<int, AchievementItem> cacheAchivList = new Dictionary<int, AchievementItem>();
        List<int> cacheAchivOrder = new List<int>();

        ///////////////////////////////////////////////////////////////////////////////////////
        //
        //              ITEM START
        //////////////////////////////////////////////////////////////////////////////////////
        //Completed Ach Items
        private Dictionary<string, List<AchievementItem>> m_CompletedList;
        //UnCompleted Ach Items
        private Dictionary<string, List<AchievementItem>> m_UnCompletedList;

		// 是否已经初始化
		private bool m_isinit = false;

        private static UI_Achievement m_Instance;
        /// <summary>
        /// The first access loads the screen and the row prefab; later accesses return the cached
        /// instance while it is alive.
        /// </summary>
        static UI_Achievement instance
        {
            get
            {
                if (null == m_Instance)
                {
                    m_Instance = UtilGO.Load<UI_Achievement>("UI/AchivUI35");
					GetItemPrefab();
                }
                return m_Instance;
            }
        }

        void Start()
        {
        }

        void Update()
        {
        }

        void OnEnable()
        {
        }

        void OnDestroy()
        {
        }

        static GameObject GetItemPrefab()
        {
            if (m_Item_Prefab == null)
			{
                m_Item_Prefab = AssetsMgr.Load ("UI/NewAchivItem") as GameObject;
			}
            return m_Item_Prefab;
        }

        /// <summary>
        /// Attaches the screen to parent with a fixed scale and z offset. When update is true it
        /// clears the init flag so Init rebuilds the list. It then activates the screen and
        /// refreshes its data.
        /// </summary>
        public static void show(Transform parent, bool update, float zoffset = 0)
        {
            UI_Achievement achiv = instance;
            achiv.transform.parent = parent;
            achiv.transform.localScale = new Vector3(1.846154f, 1.846154f, 1.846154f);
            achiv.transform.localPosition = new Vector3(0f, 0f, zoffset);

            if (update)
            {
                achiv.OnInvalidate();
            }

            achiv.gameObject.SetActive(true);

            achiv.Init();
            achiv.UpdateUI();
        }

		public void OnInvalidate()
		{
			m_isinit = false;
		}
        
		// Use this for initialization
		public void Init ()
		{
			// The m_isinit flag ensures handlers are subscribed and rows are created only once per
			// invalidation. If the manager is missing, Init returns with the flag still false, and
			// UpdateUI then does nothing.
			if (!m_isinit)
			{
                //1.set achiv manager
                m_achvManager = GlobalManager.Instance.AchievementManager;
                if(m_achvManager == null)
                {
                    UniLog.LogError("Achievement UI,Can not get AchievementManager by 'GlobalManager.Instance.AchievementManager'.");
                    return;
                }

				// 建立Complete、No Complete 成就列表
                m_CompletedList 	= m_achvManager.CompletedAchievement;

                m_UnCompletedList 	= m_achvManager.NotCompletedAchievement;
				
				//2.load item prefab
				GetItemPrefab();

                UIAchivWrapContent achivwrap = scrolwrapcontent as UIAchivWrapContent;
                achivwrap.onInitializeItem += OnInitializeItem;
                m_scview.onStoppedMoving += OnScrollEnd;

				//3.add uicontent
                int achivACount = 0;
                foreach (var val in m_UnCompletedList.Values)
				{
					achivACount += val.Count;
				}
                foreach (var val in m_CompletedList.Values)
                {
                    achivACount += val.Count;
                }

                scrolwrapcontent.RemoveAllItems();
                // Rows use negative real indices: with 10 achievements the range is -9..0, and
                // OnInitializeItem negates them back to 0..9.
                scrolwrapcontent.minIndex = -achivACount + 1;
                scrolwrapcontent.maxIndex = 0;
                // Creates min(total, m_MAXItemNum) rows with descending numbers; with 10
                // achievements and a limit of 4, rows 4, 3, 2 and 1 are added.
                for (int i = achivACount <= m_MAXItemNum? achivACount : m_MAXItemNum; i > 0; i--)
				{
                    var obj = scrolwrapcontent.AddNewItem(GetItemPrefab(), Item_prefix + i);
                    if (UtilLocalization.GetCurrentLanguage() == "Chinese")
                    {
                        UI_AchievItem achivItem = obj.GetComponent<UI_AchievItem>();
                        achivItem.SetFont(CHFont);
                    }
				}
                m_DownButton.SetActive(true);
				m_isinit = true;
			}
		}

        public void clear()
        {
            UIAchivWrapContent achivwrap = scrolwrapcontent as UIAchivWrapContent;
            achivwrap.onInitializeItem -= OnInitializeItem;
            m_scview.onStoppedMoving -= OnScrollEnd;
        }

        /// <summary>
        /// Refreshes the point and completion labels and rebuilds the ID cache, uncompleted before
        /// completed, then asks the wrap content to rebind its rows.
        /// </summary>
        public void UpdateUI()
        {
            if (m_isinit == false)
            {
                return;
            }

            int iPointVal = GlobalManager.Instance.UserProfile.GetValue(UserProfile.ACHIEVEMENT_POINT);
            m_uiAchievPoints.text = iPointVal.ToString();
            m_uiAchievPercent.text = GlobalManager.Instance.AchievementManager.CompletedCount.ToString() + "/" +
                GlobalManager.Instance.AchievementManager.TotalCount.ToString();

            //转换顺序，优先显示未完成的成就
            int index = 0;
            index = scrolwrapcontent.transform.childCount;
           
            cacheAchivList.Clear();
            cacheAchivOrder.Clear();
            AddAchievListToGridUI(ref index, m_UnCompletedList);
            AddAchievListToGridUI(ref index, m_CompletedList);
            scrolwrapcontent.RefreshContent();
        }

        /// <summary>
        /// Binds a row: realIndex 0, -1 and -2 map to cache positions 0, 1 and 2. The down button
        /// shows when the row m_MAXItemNum+1 from the end is bound and hides when the last row is
        /// bound; with 10 items and a limit of 4, these are positions 5 and 9.
        /// </summary>
        void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
        {
            if (cacheAchivList.Count <= 0)
            {
                return;
            }

            //Achiv item list is reverse order
            int index = -1 * realIndex;           
            if (index < cacheAchivList.Count)
            {
                // The cache is keyed by achievement ID; the row position maps to an ID through
                // the insertion order.
                setItemData(go, cacheAchivList[cacheAchivOrder[index]], index);  

                if (index == cacheAchivList.Count - m_MAXItemNum - 1)
                {
                    m_DownButton.SetActive(true);
                }
                else if (index == cacheAchivList.Count - 1)
                {
                    m_DownButton.SetActive(false);
                }
            }
            else
            {
                UniLog.Log("realIndex bigger than cacheAchivList.Count");
            }
        }

        ///////////////////////////////////////////////////////////////////////////////////////
        //
        //              ITEM END
        //////////////////////////////////////////////////////////////////////////////////////

        private void OnScrollEnd()
        {
            
        }

        /// <summary>
        /// Adds each achievement in dictionary order. A repeated ID keeps its first position, but
        /// the later item replaces it, with a warning. Because uncompleted achievements go first, a
        /// duplicate in the completed list keeps the uncompleted position.
        /// </summary>
        private void AddAchievListToGridUI(ref int index, Dictionary<string, List<AchievementItem>> dic)
        {
            foreach (KeyValuePair<string, List<AchievementItem>> kp in dic)
            {
                List<AchievementItem> list = kp.Value;
                for(int i = 0; i < list.Count; i ++)
                {
                    int iId = Convert.ToInt32(list[i].ID);
                    if(cacheAchivList.ContainsKey(iId))
                    {
                        UniLog.LogWarning("there have same id:" + iId + "old name is " + cacheAchivList[iId].Name + " new one is " + list[i].Name);
                    }
                    else
                    {
                        cacheAchivOrder.Add(iId);
                    }
                    cacheAchivList[iId] = list[i];
                }
            }
        }

        /// <summary>
        /// Builds three RewardValue entries from the item's awards and descriptions. Every phase
        /// except the current one shows progress 1. The current phase shows Current divided by its
        /// target, so 3 of 12 gives 0.25, or 0 when the target is not positive. Phase must be 0 to
        /// 2. The method returns the row's previous listID, or 0 when the row has no UI_AchievItem.
        /// </summary>
        private int setItemData(GameObject _o, AchievementItem val, int index)
        {
            UI_AchievItem component = _o.GetComponent<UI_AchievItem>();
            if (component == null)
            {
                UniLog.LogWarning("Can not set Achievement value,Because don\'t have Component that name is \'UI_AchievItem\'");
                return 0;
            }

            string name = val.Name;
            int medal = val.Phase;
            float[] progress = { 1f, 1f, 1f };
            if (val.GetTarget(medal) > 0)
                progress[medal] = (float)val.Current / (float)val.GetTarget(medal);
            else
                progress[medal] = 0f;
            // Each award map must contain the diamond and achievement point keys, or the
            // dictionary lookup throws.
            Dictionary<string, int>[] awards = { val.GetAwardInfo(0),val.GetAwardInfo(1),val.GetAwardInfo(2) };

            RewardValue[] Rewards = new RewardValue[3]{
                    new RewardValue{
                    dm = awards[0][UserProfile.DIAMOND].ToString(),
                    achip = awards[0][UserProfile.ACHIEVEMENT_POINT].ToString(),
                    desc = val.GetDescription(0),
                    progress = progress[0]
                    },
                    new RewardValue{
                    dm = awards[1][UserProfile.DIAMOND].ToString(),
                    achip = awards[1][UserProfile.ACHIEVEMENT_POINT].ToString(),
                    desc = val.GetDescription(1),
                    progress = progress[1]
                    },
                    new RewardValue{
                    dm =  awards[2][UserProfile.DIAMOND].ToString(),
                    achip = awards[2][UserProfile.ACHIEVEMENT_POINT].ToString(),
                    desc = val.GetDescription(2),
                    progress = progress[2]
                    }
            };

            int localIndex = component.listID;
            component.InitVal(name, medal, ref Rewards, index);

            return localIndex;
        }

		/// <summary>
		/// Hides the screen, drops the event subscriptions and destroys this component; the game
		/// object itself is only deactivated.
		/// </summary>
		public void OnBack()
		{
			this.gameObject.SetActive(false);
            clear();
			GameObject.Destroy(this);
		}
        
	}

}
