/*
 * Shows one resource entry as an icon and a count label. Create instantiates the item under
 * parent, places it at local pos and binds a ResourceItem. The object name is the type's string,
 * and the sprite name is that string prefixed with res_. The setters then adjust size, colour and
 * count.
 */
using UnityEngine ;

namespace valriren
{
    public class UI_ResourceItem : MonoBehaviour
    {
        public UISprite m_iconSprite ;
        public UILabel m_countLabel ;

        private void Awake()
        {
            // controlled by outside
            enabled = false ;
        }

        public void SetSpriteScale( float f )
        {
            // Scales the current size and truncates to int, so repeated calls compound: a width of
            // 45 with f = 0.5 becomes 22.
            m_iconSprite.width = (int)( m_iconSprite.width * f ) ;
            m_iconSprite.height = (int)( m_iconSprite.height * f ) ;
        }

        public void SetFontColor( Color c )
        {
            m_countLabel.color = c ;
        }

        public void SetValue( int v )
        {
            m_countLabel.text = v.ToString() ;
        }

        private void BindData( ResourceItem resItem )
        {
            gameObject.name = resItem.type.ToString() ;

            m_iconSprite.spriteName = "res_" + resItem.type.ToString() ;
            m_countLabel.text = resItem.count.ToString() ;
        }

        public static UI_ResourceItem Create( ResourceItem resItem, Vector3 pos, Transform parent )
        {
            UI_ResourceItem ui = UtilUI.AddChild<UI_ResourceItem>( parent, "UI/Defense/ResItem", false ) ;

            // On a failed load Create returns null without binding.
            if ( ui )
            {
                ui.transform.localPosition = pos ;
                ui.BindData( resItem ) ;
            }

            return ui ;
        }
    }

    /// <summary>
    /// A plain type and count pair used to bind a UI_ResourceItem.
    /// </summary>
    public class ResourceItem
    {
        public ResourceType type ;
        public int count ;

        public ResourceItem( ResourceType type, int count )
        {
            this.type = type ;
            this.count = count ;
        }
    }
}
