using System;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The message box of the start-up flows (version check, resource list, download), drawn with
    /// Unity's GUI because the UI resources are not loaded yet. It shows a message and no button,
    /// one button (CenterAction) or two (LeftAction, RightAction); a pressed button closes the box
    /// and calls its action with the button's text. Each ShowBox clears the actions of the last
    /// box.
    /// </summary>
    public class CommonDialog : MonoBehaviour
    {
        private static CommonDialog s_instance;

        public Action<string> LeftAction;
        public Action<string> RightAction;
        public Action<string> CenterAction;

        private string m_message;
        private string m_leftText;
        private string m_rightText;
        private string m_centerText;
        private bool m_shown;

        /// <summary>
        /// Made on first use, and kept across scenes.
        /// </summary>
        public static CommonDialog Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject("CommonDialog");
                    ObjectExtend.DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<CommonDialog>();
                }
                return s_instance;
            }
        }

        public static void ShowBox(string message)
        {
            Instance.Show(message, null, null, null);
        }

        public static void ShowBox(string message, string centerText)
        {
            Instance.Show(message, null, null, centerText);
        }

        public static void ShowBox(string message, string leftText, string rightText)
        {
            Instance.Show(message, leftText, rightText, null);
        }

        public static void CloseBox()
        {
            if (s_instance != null)
            {
                s_instance.m_shown = false;
            }
        }

        private void Show(string message, string leftText, string rightText, string centerText)
        {
            m_message = message;
            m_leftText = leftText;
            m_rightText = rightText;
            m_centerText = centerText;
            LeftAction = null;
            RightAction = null;
            CenterAction = null;
            m_shown = true;
        }

        private void Press(Action<string> action, string text)
        {
            m_shown = false;
            if (action != null)
            {
                action(text);
            }
        }

        void OnGUI()
        {
            if (!m_shown)
            {
                return;
            }

            float width = Screen.width * 0.6f;
            float height = Screen.height * 0.3f;
            Rect box = new Rect((Screen.width - width) / 2, (Screen.height - height) / 2, width, height);
            GUI.Box(box, string.Empty);
            GUI.Label(new Rect(box.x + 10, box.y + 10, box.width - 20, box.height - 60), m_message);

            float buttonWidth = box.width / 3;
            float buttonY = box.yMax - 45;
            if (m_centerText != null)
            {
                if (GUI.Button(new Rect(box.center.x - buttonWidth / 2, buttonY, buttonWidth, 35), m_centerText))
                {
                    Press(CenterAction, m_centerText);
                }
            }
            else if (m_leftText != null)
            {
                if (GUI.Button(new Rect(box.x + 10, buttonY, buttonWidth, 35), m_leftText))
                {
                    Press(LeftAction, m_leftText);
                }
                else if (GUI.Button(new Rect(box.xMax - 10 - buttonWidth, buttonY, buttonWidth, 35), m_rightText))
                {
                    Press(RightAction, m_rightText);
                }
            }
        }
    }
}
