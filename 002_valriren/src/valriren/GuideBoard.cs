using System;
using System.Collections.Generic;
using UnityEngine;
using valriren.UI;

namespace valriren
{
    public enum GuideBoardDirection
    {
        L_1_S = 0,
        L_1_SE = 1,
        L_1_SW = 2,

        L_2_S = 3,
        L_2_SE = 4,
        L_2_SW = 5,

        L_3_S = 6,
        L_3_SE = 7,
        L_3_SW = 8,

        R_1_S = 9,
        R_1_SE = 10,
        R_1_SW = 11,

        R_2_S = 12,
        R_2_SE = 13,
        R_2_SW = 14,

        R_3_S = 15,
        R_3_SE = 16,
        R_3_SW = 17
    }

    public class GuideBoard : UIPanel
    {
        #region Innor Class

        [Serializable]
        public class BoardPicture
        {
#if UNITY_EDITOR
            [SerializeField]
            private string name;
#endif
            public GuideBoardDirection type;
            public tk2dBaseSprite sprite;
        }

        [Serializable]
        public class BoardText
        {
            public tk2dTextMesh[] text_mesh;
            public UnitConfig.LineType type = UnitConfig.LineType.Voice;

#if UNITY_EDITOR
            [SerializeField]
            private string name;

            public void CreateText(int id, UnitConfig.LineType t, Transform parent)
            {
                Transform trans_name = parent.FindChild("Text_" + name);
                if (trans_name)
                {
                    text_mesh[0] = trans_name.GetComponent<tk2dTextMesh>();
                    if (text_mesh[0])
                        text_mesh[0].text = Language.Get(UnitConfig.GetLine(id, UnitConfig.LineSubType._Name, t).text);
                }

                Transform trans_text = parent.FindChild("Text_" + name);
                if (trans_text)
                {
                    text_mesh[1] = trans_text.GetComponent<tk2dTextMesh>();
                    if (text_mesh[1])
                        text_mesh[1].text = Language.Get(UnitConfig.GetLine(id, UnitConfig.LineSubType.Description, t).text);
                }
            }

            public void LoadConfigTranslation(int id, UnitConfig.LineType t)
            {
                try
                {
                    if (text_mesh != null)
                    {
                        if (text_mesh[0])
                            text_mesh[0].text = Language.Get(UnitConfig.GetLine(id, UnitConfig.LineSubType._Name, t).text);
                        if (text_mesh[1])
                            text_mesh[1].text = Language.Get(UnitConfig.GetLine(id, UnitConfig.LineSubType.Description, t).text);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("LoadConfigTranslation:" + e.Message);
                }
            }
#endif
        }

        [Serializable]
        public class ButtonGroup
        {
            public tk2dUIItem item;
            public tk2dTextMesh text_mesh;

            public string text_key = "none";
        }

#endregion

        #region Member Variables


        public GuideBoardDirection footerType = GuideBoardDirection.L_1_S;

        public List<BoardPicture> left_pictures = null;
        public List<BoardPicture> right_pictures = null;
        public List<BoardText> texts = new List<BoardText>();
        public List<ButtonGroup> buttons = null;




        public Transform left_content = null;
        public Transform right_content = null;

        public tk2dSprite left_header = null;
        public tk2dSprite right_header = null;

        public tk2dSprite left_header_mask = null;
        public tk2dSprite right_header_mask = null;

        public tk2dSprite left_footer = null;
        public tk2dSprite right_footer = null;

        #endregion

        #region Public Functions

        public void Load(GuideBoardManager.OrganConfig xml_organ)
		{
			return;
		}
        #endregion




#if UNITY_EDITOR

        [Header("----------EDITOR GEN----------")]
        public int id = 0;
        public UnitConfig.LineType lineType = UnitConfig.LineType.Voice;

        public void CreateDescText()
        {
            for(int i = 0; i < texts.Count; ++i)
            {
                texts[i].CreateText(id, lineType, transform);
            }
        }

        public void LoadConfigTranslation()
        {
            for(int i = 0; i < texts.Count; ++i)
            {
                texts[i].LoadConfigTranslation(id, lineType);
            }
        }
#endif
    }
}
