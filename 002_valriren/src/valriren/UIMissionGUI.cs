/*
 * Shows one block of mission lines. UpdateContent rebuilds the progress label from a sorted set of
 * conditions, one coloured line per shown mission, and keeps a pool of check sprites, one per
 * line. The first update shows the container, which also asks the owning UIMissionPanel to show
 * and refits its background. Success arms a flag that the next update turns into green lines plus
 * a three-second freeze. Start hides the block and disables the component, which works only
 * through these calls.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{

    public class UIMissionGUI : MonoBehaviour
    {

        public GameObject m_container;
        public UILabel m_nameLabel;
        public UILabel m_progressLabel;
        public UISprite m_lineSprite;
        public UIMissionPanel m_missionPanel;
        public UISprite m_checkSprite;
		private	ArrayList m_checkSpriteList = new ArrayList();
        Vector3 m_showDetailAtPos;
		private	string m_checkSpriteName;
		private	Color m_checkSpriteColor;

        public bool IsActive
        {
            get
            {
                return m_isActive;
            }
        }

        void Start()
        {
            SetActive(false);
            this.enabled = false;
            // The line sprite's position is kept for ShowDetail, and the template's name and
            // colour are kept so each reused row can be reset; the template itself becomes row 0
            // of the pool.
            m_showDetailAtPos = m_lineSprite.transform.position;
			m_checkSpriteName = m_checkSprite.spriteName;
			m_checkSpriteColor = m_checkSprite.color;
			m_checkSpriteList.Add(m_checkSprite);
        }


		bool m_isSuccess;
		bool m_isActive;
		bool m_isSuccessWait;

		public void UpdateContent(SortedList<string, NodeCanvas.Conditions.CheckMissionBase> mission)
        {
			// Updates are dropped during the success pause so the success state stays on screen.
			if (m_isSuccessWait) return;

            string alltext = string.Empty;
			int index = 0;
            foreach (var v in mission.Values)
            {
                //有些任务不需要显示
                if (v is NodeCanvas.Conditions.CheckUnitsClear)
                {
                    // Unit-clear conditions are listed only when they carry the success flag;
                    // otherwise they are skipped and take no row.
                    if (!v.CheckMask(MissionStatusMask.isSucc))
                    {
                        continue;
                    }
                }
				UISprite	spr = m_checkSprite;
				// Rows beyond the pool are cloned from the template under the same parent and
				// moved down one text line per row: with fontSize 20 and spacingY 4, row 2 sits 48
				// units below the template.
				if (index >= m_checkSpriteList.Count)
				{
					spr = Instantiate(m_checkSprite,m_checkSprite.transform.position,m_checkSprite.transform.rotation) as UISprite;
					spr.gameObject.transform.SetParent(m_checkSprite.gameObject.transform.parent);
					spr.transform.localScale = m_checkSprite.transform.localScale;

					float	addGap = (m_progressLabel.fontSize + m_progressLabel.spacingY)*index;
					spr.transform.localPosition -= new Vector3(0,addGap,0);
					m_checkSpriteList.Add(spr);
				}
				else
				{
					spr = m_checkSpriteList[index] as UISprite;
				}
				spr.spriteName = m_checkSpriteName;
				spr.color = m_checkSpriteColor;

                // Lines use NGUI [RRGGBBAA] colour tags: green for done, white for pending, red
                // for a fail condition that has been met. Pending rows dim the check to 0.3 alpha.
                if (v.CheckMask(MissionStatusMask.isSucc))
                {
                    if (v.CheckMask(MissionStatusMask.isDone))
                    {
                        alltext = alltext + "[00ff00ff]" + v.Text() + "\n";
						spr.alpha = 1;
                    }
                    else
                    {
                        alltext = alltext + "[ffffffff]" + v.Text() + "\n";
						spr.alpha = 0.3f;
                    }
                }
                else
                {
                    // Once Success has been called, conditions without the success flag are shown
                    // green whatever their own state.
                    if (m_isSuccess)
                    {
                        alltext = alltext + "[00ff00ff]" + v.Text() + "\n";
						spr.alpha = 1;
                    }
                    else if (v.CheckMask(MissionStatusMask.isDone))
                    {
                        alltext = alltext + "[ff0000ff]" + v.Text() + "\n";
						// This changes the pooled sprite itself. Each row restores the template
						// image and tint before its state is applied.
						spr.spriteName = "btn_close";
                        spr.color = Color.red;
                    }
                    else
                    {
                        alltext = alltext + "[ffffffff]" + v.Text() + "\n";
						spr.alpha = 0.3f;
                    }
                }
				index++;
            }
            // Trims the trailing newline after the last line; an empty text is kept as it is.
            m_progressLabel.text = alltext.Length > 0 ? alltext.Substring(0, alltext.Length - 1) : alltext;
			if(m_isSuccess)
			{
				StartCoroutine(SuccessWait());
			}
			// After the success pause, m_isActive is false again, so this block runs once more.
			// The container is already active then, so only the anchor and background refresh take
			// effect.
			if (m_isActive == false)
			{
				m_isActive = true;
				SetActive(true);
				
				if (GetComponent<UIWidget>())
				{
					GetComponent<UIWidget>().UpdateAnchors();
				}
	
				m_missionPanel.AdapateBg();
			}
        }

		IEnumerator SuccessWait()
		{
			m_isSuccess = false;
			m_isSuccessWait = true;
			yield return new WaitForSeconds(3f);
			m_isSuccessWait = false;
			m_isActive = false;
		}
		
		public void Success()
		{
			m_isSuccess = true;
		}

		void	refreshPanel()
		{
			// Every pooled sprite is destroyed, the template at row 0 included.
			for(int i = 0 ; i < m_checkSpriteList.Count ; i++)
			{
				if(m_checkSpriteList[i] != null)
				{
					UISprite spr = m_checkSpriteList[i] as UISprite;
					Destroy(spr.gameObject);
				}
			}
			m_checkSpriteList.Clear();
			m_progressLabel.text = string.Empty;
		}

        public bool used { get; set; }

        void SetActive(bool toActive)
        {
            SetActive(m_container, toActive);
        }

        void SetActive(GameObject o, bool toActive)
        {
            // Only a real change of state has an effect, so the panel show fires when the
            // container turns on.
            if (o && o.activeSelf != toActive)
            {
                o.SetActive(toActive);
                if(toActive)
                    m_missionPanel.Show(3.0f);
            }
        }

        void SetActive(UILabel lab, bool toActive)
        {
            if (lab && lab.gameObject.activeSelf != toActive)
            {
                lab.gameObject.SetActive(toActive);
            }
        }

        public void ShowDetail()
        {
            if (UIPanel_MissionDetail.Instance)
            {
                UIPanel_MissionDetail.Instance.Show(m_showDetailAtPos);
            }
        }
    }
}
