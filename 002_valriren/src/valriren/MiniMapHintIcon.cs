/*
 * A minimap icon for hints that finds a UI_MiniMapHintFocus on its own GameObject when it is
 * constructed. SetColor and SetSize are overridden to do nothing, so the sprite's colour changes
 * only through SetHintColor. The focus methods do nothing when the GameObject has no focus
 * component.
 */
namespace valriren
{
    using UnityEngine;

    internal class MiniMapHintIcon : MiniMapIcon
    {
        public bool isProtectUnit;
        private UI_MiniMapHintFocus focus;

        public MiniMapHintIcon(UISprite sp, Transform t) : base(sp, t)
        {
            // mGO comes from MiniMapIcon. focus is null if that GameObject has no
            // UI_MiniMapHintFocus, and both focus methods check for that.
            this.focus = this.mGO.GetComponent<UI_MiniMapHintFocus>();
        }

        public override void SetColor(Color c)
        {
        }

        public override void SetSize(int w, int h)
        {
        }

        public void SetFocusAnim(bool isOverTimePlay, bool isLoop)
        {
            if (this.focus != null)
            {
                this.focus.SetFocusAnim(isOverTimePlay, isLoop);
            }
        }

        public void SetFocusColor(Color c)
        {
            if (this.focus != null)
            {
                // Writes straight into the focus component's sprite. The focus component then
                // animates only that sprite's position and size, so the colour stays.
                this.focus.m_focusSprite.color = c;
            }
        }

        public void SetHintColor(Color c)
        {
            this.mSprite.color = c;
        }

        public void SetIcon(string name)
        {
            this.mSprite.spriteName = name;
        }
    }
}
