/*
 * FeatureData carries a feature type, a display mode and loose values, and UI_FeatureCell.Show
 * renders one such row. It sets the localized name and the icon from iconsNames, then fills value
 * text or a progress bar by ShowType. Each mode checks the count and types of its values, and logs
 * and returns early on a mismatch. Resource types then switch to the universal atlas at half the
 * sprite's size, and rate types add a per-hour suffix. Clicking the cell shows a tip with the
 * localized description.
 */
using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    public class FeatureData
    {
        public FeatureType m_featureType;
        public ShowType m_showType;
        /// <summary>
        /// Held as objects so a mode can take ints, floats or strings; the params array is copied
        /// into a new list.
        /// </summary>
        public List<object> m_values;

        public FeatureData(FeatureType featureType, ShowType showType, params object[] values)
        {
            m_featureType = featureType;
            m_showType = showType;
            m_values = new List<object>(values);
        }
    }

    public class UI_FeatureCell : MonoBehaviour
    {
        /// <summary>
        /// NGUI inline color tags put before label text: base for main numbers, add for increments;
        /// UNIT_COLOR reuses base.
        /// </summary>
        public static readonly string BASE_NBR_COLOR = "[C7892B]";
        public static readonly string ADD_NBR_COLOR = "[FFBF13]";
        public static readonly string UNIT_COLOR = BASE_NBR_COLOR;
        /// <summary>
        /// Offset passed to UI_Tips.Show when the cell is clicked.
        /// </summary>
        private static readonly Vector2 FEATURE_TIPS_OFFSET = new Vector2(160, 0);

        public UIAtlas m_universalAtlas;

        /// <summary>
        /// Several types share an icon; a type not listed here gets an empty sprite name.
        /// </summary>
        public static readonly Dictionary<FeatureType, string> iconsNames = new Dictionary<FeatureType, string> {
            { FeatureType.Hp ,          "icon_hp"},
            { FeatureType.Atk ,         "icon_atk"},
            { FeatureType.AtkGround ,   "icon_atk"},
            { FeatureType.AtkSky ,      "icon_atk"},
            { FeatureType.Range ,       "icon_range"},
            { FeatureType.RangeGround , "icon_range"},
            { FeatureType.RangeSky ,    "icon_range"},
            { FeatureType.AtkSpeed ,    "icon_atk_speed"},
            { FeatureType.AtkSpeedGround , "icon_atk"},
            { FeatureType.AtkSpeedSky , "icon_atk"},
            { FeatureType.Damage ,      "icon_atk"},//技能产生的伤害
            { FeatureType.InnerDamage , "icon_atk"},
            { FeatureType.OuterDamage , "icon_atk"},
            { FeatureType.Vertigotime , "icon_time"},
            { FeatureType.EffectRange , "icon_range"},
            { FeatureType.MoveSpeed ,   "icon_move_speed"},
            { FeatureType.Population ,  "icon_housing_space"},
            { FeatureType.ProductionTime , "icon_time"},
            { FeatureType.Cost ,        "res_Crystal"},
            { FeatureType.Exp ,         "icon_exp"},
            { FeatureType.UnitSkillLevel , "icon_have_soldier_level"},
            { FeatureType.SendTroopTimes , "icon_war_times"},
            { FeatureType.Strength ,    "icon_have_soldier_level"},
            { FeatureType.SoldierTotal ,"icon_soldier_total"},
            { FeatureType.SendTroopInterval , "icon_time"},
            { FeatureType.TroopHealth , "icon_hp"},
            { FeatureType.MakingTeamCount   , "icon_making_team"},
            { FeatureType.CapacityCrystal , "res_Crystal"},
            { FeatureType.CapacityTi , "res_Titanium"},
            { FeatureType.CapacitySteel ,"res_Iron"},
            { FeatureType.CapacityUranium , "res_Uranium"},
            { FeatureType.ProductionRateCrystal  , "res_Crystal"},
            { FeatureType.ProductionRateTi  , "res_Titanium"},
            { FeatureType.ProductionRateSteel , "res_Iron"},
            { FeatureType.ProductionRateUranium  , "res_Uranium"},
            { FeatureType.Protection , "icon_protection"},//撤退保护时间
            { FeatureType.Treatment , "icon_shield"},//撤退治疗时间
            { FeatureType.InitialValue  , "icon_storage"},//增加仓库基值
            { FeatureType.Duration , "icon_target"},
            { FeatureType.UnlockTeamLeaderCount , "icon_soldier_total"},
            { FeatureType.UnlockSkillCount , "icon_making_team"},
            {FeatureType.MagicPoint, "icon_magic" }
        };

        public UISprite m_icon;
        public UILabel m_nameLabel;
        public UILabel m_valueLabel;
        public UISlider m_progressBar;
        public UISprite m_progressBarBg;
        public UILabel m_progressLabel;
        /// <summary>
        /// Kept so the click tip can show this feature's description.
        /// </summary>
        FeatureType m_featureType;
        public void Show(bool isShow, FeatureData featureData = null)
        {
            // Show(false) hides the GameObject, but Show(true) never activates it itself.
            if (isShow)
            {
                if (featureData == null)
                {
                    // Null data leaves the previous display in place.
                    return;
                }

                this.m_featureType = featureData.m_featureType;
                var showType = featureData.m_showType;
                var values = featureData.m_values;

                m_nameLabel.text = UtilLocalization.GetDisplayName(m_featureType);
                m_icon.spriteName = !iconsNames.ContainsKey(m_featureType) ? string.Empty : iconsNames[m_featureType];

                switch (showType)
                {
                    case ShowType.OneNbr:
                        // On a mismatch the early return skips the icon sizing and click
                        // registration below, though name and icon are already set.
                        if (values.Count == 1)
                        {
                            m_progressBar.gameObject.SetActive(false);
                            m_valueLabel.text = BASE_NBR_COLOR + values[0].ToString();
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.AddOneNbr:
                        if (values.Count == 1)
                        {
                            m_progressBar.gameObject.SetActive(false);
                            m_valueLabel.text = BASE_NBR_COLOR + "+ " + values[0].ToString();
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.OneNbrAddOneNbr:
                        if (values.Count == 2)
                        {
                            m_progressBar.gameObject.SetActive(false);
                            // E.g. values (10, 5) give base-colored 10 then add-colored " + 5".
                            m_valueLabel.text = BASE_NBR_COLOR + values[0] + ADD_NBR_COLOR + " + " + values[1];
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.OneNbrToOneNbr:
                        if (values.Count == 2)
                        {
                            m_progressBar.gameObject.SetActive(false);
                            // E.g. (3, 8) gives "3 / 8".
                            m_valueLabel.text = BASE_NBR_COLOR + values[0] + " / " + values[1];
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.ProcessBarCurNext:
                        // Only boxed int or float pass; other numeric types are refused.
                        if (values.Count == 2 && (values[0] is int || values[0] is float) && (values[1] is int || values[1] is float))
                        {
                            m_valueLabel.gameObject.SetActive(false);
                            // E.g. (30, 50) gives bar 0.6 and label "30 + 20", the amount left to
                            // the next value.
                            m_progressBar.value = values[0].ToValue<float>() / values[1].ToValue<float>();
                            m_progressLabel.text = BASE_NBR_COLOR + values[0] + ADD_NBR_COLOR + " + " + (values[1].ToValue<float>() - values[0].ToValue<float>());
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.ProcessBarCurMax:
                        if (values.Count == 2 && (values[0] is int || values[0] is float) && (values[1] is int || values[1] is float))
                        {
                            m_valueLabel.gameObject.SetActive(false);
                            // Hides the bar background by alpha while keeping the fill.
                            m_progressBarBg.alpha = 0;
                            m_progressBar.value = values[0].ToValue<float>() / values[1].ToValue<float>();
                            m_progressLabel.text = BASE_NBR_COLOR + values[0];
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.Time:
                        // Only a boxed int is accepted; it is formatted by
                        // UtilTime.CostTimeString.
                        if (values.Count == 1 && (values[0] is int))
                        {
                            m_progressBar.gameObject.SetActive(false);
                            m_valueLabel.text = BASE_NBR_COLOR + UtilTime.CostTimeString((int)values[0]);
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                    case ShowType.MultiLinesText:
                        if (values.Count == 1 && (values[0] is string))
                        {
                            m_progressBar.gameObject.SetActive(false);
                            m_valueLabel.text = BASE_NBR_COLOR + (string)values[0];
                        }
                        else
                        {
                            UniLog.LogError("Error values!" + showType);
                            return;
                        }
                        break;
                }

                // No ShowType case matches in a default branch, so an unknown mode leaves value
                // and bar untouched but still sizes the icon.
                switch (this.m_featureType)
                {
                    case FeatureType.Cost:
                    case FeatureType.CapacityCrystal:
                    case FeatureType.CapacityTi:
                    case FeatureType.CapacitySteel:
                    case FeatureType.CapacityUranium:
                        m_icon.atlas = m_universalAtlas;
                        UISpriteData iconSprite = m_icon.GetAtlasSprite();
                        // Half the atlas sprite's own size, e.g. 80x60 becomes 40x30.
                        m_icon.width = iconSprite.width / 2;
                        m_icon.height = iconSprite.height / 2;
                        break;
                    case FeatureType.ProductionRateCrystal:
                    case FeatureType.ProductionRateTi:
                    case FeatureType.ProductionRateSteel:
                    case FeatureType.ProductionRateUranium:
                        m_icon.atlas = m_universalAtlas;
                        iconSprite = m_icon.GetAtlasSprite();
                        m_icon.width = iconSprite.width / 2;
                        m_icon.height = iconSprite.height / 2;
                        // Appended after the text set above, so a OneNbr rate of 120 reads "120 /
                        // " then the localized hour name.
                        m_valueLabel.text += UNIT_COLOR + " / " + UtilLocalization.GetDisplayName("Hour");
                        break;
                    default:
                        // Fixed size for icons of every other feature type.
                        m_icon.width = 46;
                        m_icon.height = 40;
                        break;
                }
                // Assigning onClick replaces any earlier handler, so repeated Show calls do not
                // stack clicks.
                UIEventListener.Get(this.gameObject).onClick = new UIEventListener.VoidDelegate(OnCellClick);
            }
            else
            {
                this.gameObject.SetActive(isShow);
            }
        }

        private void OnCellClick(GameObject go)
        {
            // The tip is anchored to this cell, and its text starts with a space.
            UI_Tips.Show(this.gameObject.transform, FEATURE_TIPS_OFFSET, " " + UtilLocalization.GetDisplayDesc(m_featureType), true);
        }
    }
}
