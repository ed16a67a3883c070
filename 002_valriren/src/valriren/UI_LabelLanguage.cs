/*
 * Applies a per-language font profile to the label on the same object at startup. LabelFontItem
 * holds one profile: font, size, style, scale, spacing and dimensions. UpdateFont picks the
 * Chinese profile when the I2 Localization current language equals "Chinese" ignoring case, and
 * the English profile for any other language. It then copies each setting onto the label.
 */
using UnityEngine;

namespace valriren
{
    [System.Serializable]
    public class LabelFontItem
    {
        public Font m_font;
        public int m_fontSize;
        public FontStyle m_fontStyle;
        public Vector3 m_scale = Vector3.one;

        public int spacingX;
        public int spacingY;
        public int dimensionsX;
        public int dimensionsY;
    }

    public class UI_LabelLanguage : MonoBehaviour
    {
        private UILabel mLabel;

        private LabelFontItem mCurrent;

        public LabelFontItem m_chinese;
        public LabelFontItem m_english;

        void Awake()
        {
            // Fetched in Awake so it is ready when UpdateFont runs in Start; the language is read
            // only that once.
            mLabel = GetComponent<UILabel>();
        }

        void Start()
        {
            UpdateFont();
        }

        /// <summary>
        ///  Font style, size, scale, etc changed here.
        /// </summary>
        void UpdateFont()
        {
            if (string.Compare("Chinese", I2.Loc.LocalizationManager.CurrentLanguage, System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                mCurrent = m_chinese;
            }
            else
            {
                mCurrent = m_english;
            }

            mLabel.transform.localScale = mCurrent.m_scale;
            mLabel.trueTypeFont = mCurrent.m_font;
            mLabel.fontSize = mCurrent.m_fontSize;
            mLabel.fontStyle = mCurrent.m_fontStyle;
            mLabel.spacingX = mCurrent.spacingX;
            mLabel.spacingY = mCurrent.spacingY;
            mLabel.SetDimensions(mCurrent.dimensionsX, mCurrent.dimensionsY);
        }
    }
}
