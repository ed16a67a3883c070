/*
 * Modal guide popup with a title, one or two pictures and one or two text blocks. The list-based
 * Show picks the one-item or two-item layout for pictures and texts independently, loading
 * textures and localized text. The id-based Show marks the guide done and saved, then builds
 * resource and text keys from a per-id count table. Level AI is switched off in Start and back on
 * in OnDestroy, so it stays off while the popup exists. The close button destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;
namespace valriren.Guide
{
    public class UI_GuideAlert : MonoBehaviour
    {
        public GameObject m_2Pics;
        public GameObject m_1Pic;
        public GameObject m_2Texts;
        public GameObject m_1Text;

        public UITexture[] m_2Textures;
        public UITexture   m_1Texture;

        public UILabel[] m_2Labels;
        public UILabel   m_1Label;


        public UIButton m_closeButton;

        public UILabel m_titleLabel;

        void Awake()
        {
            EventDelegate.Add(m_closeButton.onClick, OnClose);
        }

        void Start()
        {
            if (MissionController.Instance)
            {
                MissionController.Instance.SetLevelAI(false);
            }
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_closeButton.onClick, OnClose);
            if (MissionController.Instance)
            {
                MissionController.Instance.SetLevelAI(true);
            }
        }

        void OnClose()
        {
            Destroy(gameObject);
        }


        /// <summary>
        /// Null or empty lists are logged and nothing is shown; lists longer than two use the
        /// two-item layout and only their first two entries.
        /// </summary>
        public static void Show(string title, List<string> pics, List<string> texts)
        {
            if (pics == null || pics.Count == 0 || texts == null || texts.Count == 0 )
            {
                UniLog.LogError("pics/texts is empty.");
                return;
            }
            UI_GuideAlert gd = UtilUI.AddChild<UI_GuideAlert>("UI/Guide/UIGuideAlert", false);
            // Pictures and texts choose their layouts separately; for example, AllSelect uses two
            // pictures with one text.
            if (pics.Count == 1)
            {
                gd.m_1Pic.SetActive(true);
                gd.m_2Pics.SetActive(false);
                gd.m_1Texture.mainTexture = UtilGO.LoadTexture(pics[0]);
            }
            else
            {
                gd.m_1Pic.SetActive(false);
                gd.m_2Pics.SetActive(true);
                gd.m_2Textures[0].mainTexture = UtilGO.LoadTexture(pics[0]);
                gd.m_2Textures[1].mainTexture = UtilGO.LoadTexture(pics[1]);
            }

            if (texts.Count == 1)
            {
                gd.m_1Text.SetActive(true);
                gd.m_2Texts.SetActive(false);
                gd.m_1Label.text = UtilLocalization.GetDisplayDesc(texts[0]);
            }
            else
            {
                gd.m_1Text.SetActive(false);
                gd.m_2Texts.SetActive(true);
                gd.m_2Labels[0].text = UtilLocalization.GetDisplayDesc(texts[0]);
                gd.m_2Labels[1].text = UtilLocalization.GetDisplayDesc(texts[1]);
            }

            gd.m_titleLabel.text = UtilLocalization.GetDisplayName(title);
        }

        /// <summary>
        /// How many pictures and text keys a guide id's popup uses.
        /// </summary>
        private struct GuideAlertInfo
        {
            public int textures;
            public int texts;
        };

        public static void Show(GuideIDEnum id, bool bForced)
        {
            // Unless forced, an already-done guide shows nothing; a forced call still marks the
            // guide done again.
            if (!bForced && !GuideController.Instance.isNotDone(id))
            {
                return;
            }

            // The guide is marked done and saved before the table lookup, so an id with no entry
            // is still recorded as done even though no popup appears.
            GuideController.DoneAndSave(id);

            var infos = new Dictionary<GuideIDEnum, GuideAlertInfo>();
            infos.Add(GuideIDEnum.ForceAttack, new GuideAlertInfo() { textures = 1, texts = 1 });
            infos.Add(GuideIDEnum.ForceMove, new GuideAlertInfo() { textures=2, texts = 2 });
            infos.Add(GuideIDEnum.AllSelect, new GuideAlertInfo() { textures = 2, texts = 1 });

            if (infos.ContainsKey(id))
            {
                var texts = new List<string>();
                for (int i = 0, imax = infos[id].texts; i < imax; ++i)
                {
                    // Keys are numbered from 1 and include the enum name; for example, ForceMove
                    // with two texts gives guide_ForceMove_1 and guide_ForceMove_2.
                    texts.Add(string.Format("guide_{0}_{1}", id, i+1));
                }

                var pics = new List<string>();
                for (int i = 0, imax = infos[id].textures; i < imax; ++i)
                {
                    pics.Add(string.Format("Texture/Guide/guide_{0}_{1}", id, i + 1));
                }

                // The title key is "guide_" followed by the id name, for example guide_AllSelect.
                Show("guide_" + id, pics, texts);
            }
        }
    }
}
