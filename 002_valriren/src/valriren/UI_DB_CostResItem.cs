using UnityEngine;

namespace valriren
{
	/// <summary>
	/// UI窗口物品.
	/// </summary>
	public class UI_DB_CostResItem : MonoBehaviour
    {
        public UISprite m_iconSprite;
        public UILabel m_valueLabel;

        private Color mNoramlColor;
        private Color mDisableColor = new Color(1f,0f,0f);

        private bool bNormal = true;


        void Awake()
        {
            // Cached before any red tint.
            mNoramlColor = m_valueLabel.color;
        }

        void OnEnable()
        {
            // Colour is applied only when the item becomes enabled.
            m_valueLabel.color = bNormal ? mNoramlColor : mDisableColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(string spriteName, int cost, int storage)
        {
            bNormal = storage >= cost;
            this.m_iconSprite.spriteName = spriteName;
            this.m_valueLabel.text = cost.ToString();

            this.gameObject.SetActive(true);
            // Under an inactive parent Awake has not run yet; OnEnable sets the colour later.
            if (this.gameObject.activeInHierarchy)
                m_valueLabel.color = bNormal ? mNoramlColor : mDisableColor;
        }

        public bool IsEnough
        {
            get {
                // Compares against the colour applied on enable or in Show, so it follows bNormal
                // once either has run.
                return m_valueLabel.color == mNoramlColor;
            }
        }

    }
}
