/*
 * Sets a UISprite to the icon for a unit, mine, skill or leader id. The atlases come from a prefab
 * instance loaded once from resources and used as the singleton. Sprite names come from the
 * matching enum member's name, and the widget can be shrunk to fit the icon's aspect ratio.
 */
using UnityEngine;

namespace valriren
{
    public class UI_SetUnitSprite : MonoBehaviour
    {
        public UIAtlas m_unitSkillAtlas;
        public UIAtlas m_trapAtlas;

        private static UI_SetUnitSprite m_instance;
        public static UI_SetUnitSprite Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = UtilGO.Load("UI/UI_SetUnitSprite").GetComponent<UI_SetUnitSprite>();
                }
                return m_instance;
            }
        }

        public static void SetUnitIcon(UISprite sprite, UI_UnitType unitType, int unitID, bool bAdjustSize = false)
        {
            switch (unitType)
            {
                case UI_UnitType.Unit:
                    sprite.atlas = Instance.m_unitSkillAtlas;
                    // Casting an id that is not a defined member yields its number as the name.
                    sprite.spriteName = ((UnitIDEnum)unitID).ToString();
                    break;
                case UI_UnitType.Mine:
                    sprite.atlas = Instance.m_trapAtlas;
                    sprite.spriteName = ((UnitIDEnum)unitID).ToString();
                    break;
                case UI_UnitType.Skill:
                    sprite.atlas = Instance.m_unitSkillAtlas;
                    sprite.spriteName = ((SkillIDEnum)unitID).ToString().Replace("Skill", "icon");
                    break;
                case UI_UnitType.Leader:
                    sprite.atlas = Instance.m_unitSkillAtlas;
                    sprite.spriteName = ((TeamLeaderID)unitID).ToString();
                    break;
                // Any other type leaves the atlas and sprite name unchanged.
                default:
                    break;
            }

            if (bAdjustSize)
            {
                UISpriteData data = sprite.GetAtlasSprite();
                if (data != null)
                {
                    // Width and height include the atlas padding.
                    int w = data.width + data.paddingLeft + data.paddingRight;
                    int h = data.height + data.paddingTop + data.paddingBottom;
                    UniLog.LogFormat("{0}:{1},{2} ... {3},{4}",sprite.spriteName,w,h,sprite.width,sprite.height);
                    // The widget is only ever shrunk. The axis with the larger overflow keeps its
                    // size and the other is scaled: a 200x100 icon in a 100x100 widget gives rw 2
                    // and rh 1, so the dimensions become 100x50.
                    if (w > sprite.width || h > sprite.height)
                    {
                        float rw = (float)w / (float)sprite.width;
                        float rh = (float)h / (float)sprite.height;
                        if (rw >= rh)
                        {
                            sprite.SetDimensions(sprite.width, Mathf.CeilToInt(h / rw));
                        }
                        else
                        {
                            sprite.SetDimensions(Mathf.CeilToInt(w / rh), sprite.height);
                        }
                    }
                }
            }
        }
    }
}
