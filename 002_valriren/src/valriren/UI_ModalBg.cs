/*
 * A full-screen modal background sprite. Awake centres and sizes it to the scaled screen
 * resolution and may move it in z to match the UI camera. Show and Hide fade its alpha with iTween
 * between 0 and the alpha set on the sprite. NGUI click messages are passed to OnClickCallback.
 */
namespace valriren
{
    using System;
    using UnityEngine;

    public class UI_ModalBg : MonoBehaviour
    {
        private UISprite mSprite;
        private Color mColor;
        private Color mOriColor;
        private bool bInit;
        public Action OnClickCallback;

        public UI_ModalBg()
        {
            // An empty default delegate lets OnClick invoke the callback without a null check;
            // callers replace it or add to it.
            this.OnClickCallback = delegate {
            };
        }

        private void Awake()
        {
            this.mSprite = base.GetComponent<UISprite>();
            this.mColor = this.mSprite.color;
            // mOriColor keeps the authored alpha as the fade target, and mColor is the working
            // copy that onupdate changes.
            this.mOriColor = this.mSprite.color;
            this.mSprite.pivot = UIWidget.Pivot.Center;
            float resolutionRatio = UtilUI.ResolutionRatio;
            this.mSprite.width = (int) (resolutionRatio * UtilUI.resolutionWidth);
            this.mSprite.height = (int) (resolutionRatio * UtilUI.resolutionHeight);
            Camera mainCamera = UICamera.mainCamera;
            // Offset of the UI camera from the design camera z. If it is at least 10 either way,
            // the background moves to offset + 20; an offset of -30 puts it at local z -10.
            float z = mainCamera.transform.localPosition.z - SiegeConfig.PhoneDesignCameraZ;
            if (Mathf.Abs(z) >= 10f)
            {
                Vector3 localPosition = base.transform.localPosition;
                localPosition.z = z + 20f;
                base.transform.localPosition = localPosition;
            }
        }

        /// <summary>
        /// Named to match the "onupdate" string given to iTween, which calls it by name with each
        /// interpolated alpha.
        /// </summary>
        private void onupdate(float a)
        {
            this.mColor.a = a;
            this.mSprite.color = this.mColor;
        }

        private void OnClick()
        {
            this.OnClickCallback();
        }

        private void OnDestroy()
        {
        }

        public void Show(float t)
        {
            this.TweenAlpha(0f, this.mOriColor.a, t);
        }

        public void Hide(float t)
        {
            this.TweenAlpha(this.mOriColor.a, 0f, t);
        }

        private void TweenAlpha(float from, float to, float t)
        {
            iTween.ValueTo(base.gameObject, UI_iTween.HashX(new object[] { "from", from, "to", to, "time", t, "onupdate", "onupdate" }));
        }

        private void Update()
        {
            // The scale is reset to one on the first Update only, after Awake and any
            // re-parenting.
            if (!this.bInit)
            {
                UtilGO.SetScale(base.transform, Vector3.one);
                this.bInit = true;
            }
        }
    }
}
