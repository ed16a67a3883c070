using UnityEngine;

namespace valriren
{
    /// <summary>
    /// The mark of one unit or building on the minimap: a sprite that UI_MiniMap colours, sizes
    /// and places in the map's local space.
    /// </summary>
    public class MiniMapIcon
    {
        protected UISprite mSprite;
        protected Transform mTrans;
        protected GameObject mGO;

        public MiniMapIcon(UISprite sp, Transform t)
        {
            mSprite = sp;
            mTrans = t;
            mGO = t.gameObject;
        }

        public virtual void SetColor(Color c)
        {
            mSprite.color = c;
        }

        public virtual void SetSize(int w, int h)
        {
            mSprite.width = w;
            mSprite.height = h;
        }

        public void SetPosition(Vector3 localPosition)
        {
            mTrans.localPosition = localPosition;
        }

        public void Show()
        {
            if (!mGO.activeSelf)
            {
                mGO.SetActive(true);
            }
        }

        public void Hide()
        {
            if (mGO.activeSelf)
            {
                mGO.SetActive(false);
            }
        }

        public void Destroy()
        {
            Object.Destroy(mGO);
        }
    }
}
