/*
 * Shows a building's upgrade level as a row of pip sprites. LoadFromPrefab instantiates the widget
 * under the building, and Init places it at a side offset and stores the building.
 * HandleOnUpgradeCompletedCallback then chooses the sprite pair and spacing by whether the
 * building's owner is the local player, and fills, spaces and hides the pips.
 */
using UnityEngine;

namespace valriren
{
    public class UI_UnitUpgrade : MonoBehaviour
    {
        const string s_alliance_empty = "icon_alliance_up1";
        const string s_alliance_fill = "icon_alliance_up2";
        const string s_heresy_empty = "icon_heresy_up1";
        const string s_heresy_fill = "icon_heresy_up2";
        Building mBuilding;

        public tk2dSprite[] m_sprites;

        Vector3 mOffset;

        Vector3 mUnionOffset = new Vector3(0, 15);
        Vector3 mHeresyOffset = new Vector3(0, 20);

        bool IsLocalUnit
        {
            get
            {
                return mBuilding != null && mBuilding.playerOwner != null && mBuilding.playerOwner.isLocalPlayer;
            }
        }

        void HandleOnUpgradeCompletedCallback(int level, int maxlevel)
        {
            string spritename_e, spritename_f;

            if (IsLocalUnit)
            {
                spritename_e = s_alliance_empty;
                spritename_f = s_alliance_fill;

                mOffset = mUnionOffset;
            }
            else
            {
                spritename_e = s_heresy_empty;
                spritename_f = s_heresy_fill;

                mOffset = mHeresyOffset;
            }


            // Example with five sprites, maxlevel 3 and level 2: pips 1 and 2 get the filled
            // sprite, pip 3 the empty one, and pips 4 and 5 are hidden. For a local building,
            // sprite 1 sits at (0,15) and sprite 2 at (0,30), while sprite 0 keeps its own
            // position.
            int totalcount = m_sprites.Length;

            for (int i = 0; i < totalcount; ++i)
            {
                tk2dSprite mSprite = m_sprites[i];

                int idx = i + 1;
                if (idx <= maxlevel)
                {
                    // 显示，需要区分 已升级 @ 未升级 的样式
                    if (idx <= level)
                    {
                        // 已完成
                        mSprite.SetSprite(spritename_f);
                    }
                    else
                    {
                        // 未完成
                        mSprite.SetSprite(spritename_e);
                    }

                    // 调整位置
                    if (i > 0)
                        mSprite.transform.localPosition = Vector3.zero + mOffset * i;

                    mSprite.gameObject.SetActive(true);

                }
                else
                {
                    mSprite.gameObject.SetActive(false);
                }
            }
        }

        void Init(Building b)
        {

            Vector3 offset = new Vector3(150, 90f, 0);

            // localRotation.y is the quaternion's y component, which is nonzero for a rotation
            // with a y-axis part; the x offset is then mirrored, giving (-150, 90, 0).
            if (b.transform.localRotation.y != 0)
            {
                offset.x = -offset.x;
            }

            transform.localPosition = offset;

            mBuilding = b;

        }

        public static void LoadFromPrefab(Building b)
        {
            GameObject go = UtilGO.Load(SiegeConfig.UIPrefab_UnitUpgrade);
            if (go)
            {
                Transform t = go.transform;

                t.parent = b.transform;
                t.localPosition = Vector3.zero;
                t.rotation = Quaternion.identity;

                UI_UnitUpgrade ui_upgrade = go.GetComponent<UI_UnitUpgrade>();
                if (ui_upgrade)
                {
                    // Init replaces the zero local position set above with its side offset.
                    ui_upgrade.Init(b);
                }

                go.SetActive(true);

            }
        }
    }

}
