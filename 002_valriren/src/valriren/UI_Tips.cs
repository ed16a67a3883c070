using UnityEngine;

namespace valriren
{
    /// <summary>
    /// A text tip beside a widget. There is one tip at a time: showing it again moves it to the
    /// new widget with the new text. With hideOnClick a click anywhere on its close area hides it.
    /// </summary>
    public class UI_Tips : MonoBehaviour
    {
        private const string PrefabPath = "UI/Common/Tips";

        public UILabel m_label;
        public UIButton m_closeArea;

        private static UI_Tips s_instance;

        /// <summary>
        /// The tip sits at the target's position moved by offset, under the target's UI root.
        /// </summary>
        public static void Show(Transform target, Vector2 offset, string text, bool hideOnClick)
        {
            UIRoot root = NGUITools.FindInParents<UIRoot>(target.gameObject);
            if (s_instance == null)
            {
                s_instance = UtilUI.AddChild<UI_Tips>(root.transform, PrefabPath);
            }
            Transform t = s_instance.transform;
            t.parent = root.transform;
            t.localScale = Vector3.one;
            t.position = target.position;
            t.localPosition += new Vector3(offset.x, offset.y, 0f);
            s_instance.m_label.text = text;
            s_instance.m_closeArea.gameObject.SetActive(hideOnClick);
            s_instance.gameObject.SetActive(true);
        }

        void Awake()
        {
            EventDelegate.Add(m_closeArea.onClick, Hide);
        }

        void OnDestroy()
        {
            EventDelegate.Remove(m_closeArea.onClick, Hide);
            s_instance = null;
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
