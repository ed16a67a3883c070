/*
 * Singleton that toggles a mission panel. Show hides it if the container is active; otherwise it
 * shows the panel and hides it again after five seconds. Every call stops running coroutines
 * first, so any new Show or Hide cancels a pending auto-hide.
 */
using UnityEngine;
using System.Collections;

namespace valriren
{
    public class UIPanel_MissionDetail : MonoBehaviour
    {
        public GameObject m_container;

        public UIMissionPanel m_missionPanel;
        public UISprite m_icon;
        public UISprite m_line;
        public UISprite m_bg;
        public GameObject m_content;

        void Awake()
        {
            // Instance is set in Awake, so it stays null until this object has woken.
            Instance = this;
            m_container.SetActive(false);
        }

        void Start()
        {
            enabled = false;
        }

        public static UIPanel_MissionDetail Instance { get; set; }

        public void Show(Vector3 pos)
        {
            StopAllCoroutines();
            if (m_container.activeSelf)
            {
               StartCoroutine(hide());
            }
            else
            {
                StartCoroutine(show(pos));
            }
        }

        public void Hide()
        {
            StopAllCoroutines();
            StartCoroutine(hide());
        }

        IEnumerator show(Vector3 pos)
        {

            m_missionPanel.Show();

            yield return new WaitForSeconds(5f);
            Hide();
        }

        IEnumerator hide()
        {
            yield return new WaitForSeconds(0.01f);
            m_missionPanel.Hide();        
        }
    }        
}
