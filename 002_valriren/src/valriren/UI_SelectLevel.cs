/*
 * Drives the level-selection panels in response to touches on globe points. Awake registers
 * OnTouchPoint with UI_BasePoint's touch callback. Each touch deselects the previous point and
 * selects the new one. Then, by point type, it shows either the PVE panel with the level's text,
 * profile and tweens, the home-land panel, or the async PVP opponent panel. SetPVEActive and
 * SetAsyncPVPActive keep those two panels mutually exclusive, while ShowInfo and HideInfo toggle
 * the PVE panel by scale rather than by activation.
 */
using UnityEngine;
using valriren;

namespace valriren
{
    public class UI_SelectLevel : MonoBehaviour {

        public GameObject m_PVE;
        public GameObject m_syncPVP;
        public GameObject m_asyncPVP;
        public UI_HomeLandUI m_homeLand;
        public AsyncPVPUIManager m_pvpOpponentUI;
        public GameObject[] m_hideOnLoad;
        public UILabel m_LevelNameLabel;
        public UILabel content;
        public UI_LevelProfile m_LevelProfile;

        [HideInInspector]
        public LevelConfig levelConfig;//传递选择关卡当前的TAG

        public static UI_SelectLevel instance;
       

        public UI_BasePoint selectedPoint;
        public UI_PageOnScrollView m_page;//滚动与右侧页码控制器
        public UIPlayTween[] m_tweens;
        int m_tweenNumber;

        void Awake()
        {
            instance = this;
            // Turns the PVE panel on and the async PVP panel off. HideInfo then shrinks the PVE
            // panel to zero scale, so it stays active but invisible until ShowInfo.
            SetPVEActive(true);
            UI_BasePoint.TouchEarthPointCallback += OnTouchPoint;
            InitTweens();
            HideInfo();
        }

        void OnDestroy()
        {
            UI_BasePoint.TouchEarthPointCallback -= OnTouchPoint;        
        }

        /// <summary>
        /// Turning one panel on turns the others off. The nested calls pass false, so SetPVEActive
        /// and SetAsyncPVPActive do not call back into each other.
        /// </summary>
        void SetPVEActive(bool val)
        {
            if (m_PVE != null)
            {
                m_PVE.SetActive(val);
                if (val)
                {
                    SetSyncPVPActive(false);
                    SetAsyncPVPActive(false);
                }
            }
        }

        void SetSyncPVPActive(bool val)
        {
        }

        void SetAsyncPVPActive(bool val)
        {
            if (m_asyncPVP != null)
            {
                m_asyncPVP.SetActive(val);
                if (val)
                {
                    SetPVEActive(false);
                    SetSyncPVPActive(false);
                }
            }
        }

        void UpdateText()
        {
            if(levelConfig==null)
            {
                return;
            }
            if (content)
            {
                // Reading Content refreshes the localized text if the language has changed.
                content.text = levelConfig.Content;
            }
            if (m_LevelNameLabel)
            {
                m_LevelNameLabel.text = levelConfig.Chapter;
            }        
        }

        void UpdateProfile()
        {
            if (levelConfig == null)
            {
                return;
            }
            m_LevelProfile.UpdateLevelProfile(levelConfig.LevelId);
        }

        void OnTouchPoint(UI_BasePoint point)
        {
            // Touching the point that is already selected does nothing, so it is not deselected
            // and then reselected.
            if (selectedPoint == point)
            {
                return;
            }
            if (selectedPoint != null)
            {
                selectedPoint.OnDeselected();
                this.selectedPoint = null;
            }
            if (point != null)
            {
                selectedPoint = point;
                selectedPoint.OnSelected();
            }
            if (point == null)
            {
                return;
            }
            if (point is UI_EarthPoint)
            {
                UI_EarthPoint earthPoint = (UI_EarthPoint)point;
                // levelConfig is taken from the point's wrapped level before UpdateProfile and
                // Play read it.
                levelConfig = earthPoint.mLevel.lvc;            

                m_homeLand.Hide();
                SetPVEActive(true);

                UpdateProfile();

                Play();
            }
            else if (point is UI_AsMainLandPoint)
            {
                UI_AsMainLandPoint mPoint = (UI_AsMainLandPoint)point;

                // The main-land branch switches the PVE and async PVP panels off and shows the
                // home-land panel for that land id.
                SetPVEActive(false);
                SetSyncPVPActive(false);
                SetAsyncPVPActive(false);

                m_homeLand.gameObject.SetActive(true);
                m_homeLand.Show(mPoint.m_mainLandId);

            }
            else if (point is UI_AsEnemyPoint)
            {
                UI_AsEnemyPoint mPoint = (UI_AsEnemyPoint)point;
             
                this.m_homeLand.Hide();
                // Activating async PVP also deactivates the PVE panel.
                this.SetAsyncPVPActive(true);
                m_pvpOpponentUI.ShowOpponent(mPoint.opponent);
            }
            
        }
        

        public void ShowInfo()
        {
            if (m_PVE)
            {
                // Shows the PVE panel by restoring its scale rather than activating it.
                m_PVE.transform.localScale = Vector3.one;
            }
        }

        public void HideInfo()
        {
            if (m_PVE)
            {
                m_PVE.transform.localScale = Vector3.zero;
            }
        }

        void InitTweens()
        {
            m_tweenNumber = m_tweens.Length;
            for (int i = 0; i < m_tweenNumber; i++)
            {
                // With resetOnPlay set, each tween resets to its starting values whenever Play
                // runs it.
                m_tweens[i].resetOnPlay = true;
            }
        }

        public void Play()
        {
            if (levelConfig == null)
            {
                return;
            }

            this.UpdateText();

            // m_tweenNumber is set by InitTweens, which Awake calls.
            for (int i = 0; i < m_tweenNumber; i++)
            {
                m_tweens[i].Play(true);
            }
            // After the text and tweens are updated, the page controller shows its page, if one is
            // assigned.
            if (m_page)
            {
                m_page.ShowPage();
            }
        }
    }
}
