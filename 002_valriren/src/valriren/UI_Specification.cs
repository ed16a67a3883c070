/*
 * Builds and shows rows of feature values for unit, skill and building info panels. Show fits the
 * grid's children to the data list by reusing cells, loading new ones and destroying extras, then
 * repositions the UIGrid. The static generators walk FeatureType indices 0 to FeatureTypeCount - 1
 * and use reflection to read the int field of GameUIData named after each feature; only a value of
 * 1 adds a row. Unit and skill values come from the current and next level dictionaries, and
 * building values come from fields of BuildingResLevelData or BuildingDefLevelData. Detail rows
 * carry one value, while Upgrade rows carry the current value and the gain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace valriren
{
    public class UI_Specification : MonoBehaviour 
    {
        /// <summary>
        /// The number of FeatureType values the generators scan, counting from 0. Each value's name
        /// must match a field of GameUIData, or GetField returns null and reading it throws.
        /// </summary>
        private const int FeatureTypeCount = 42;

        public Transform tGrid;

        public void Show(bool isShow, List<FeatureData> featuresData)
        {
            if (isShow)
            {
                gameObject.SetActive(isShow);
                // The child count is taken once before filling. With 3 children and 5 entries,
                // cells 0 to 2 are reused and two are loaded; with 5 children and 3 entries, cells
                // 3 and 4 are removed.
                int gridChildCount = tGrid.childCount;
                int dataCount = featuresData.Count;
                UniLog.Log("dataCount: " + dataCount);
                List<Transform> tOldList = new List<Transform>();

                for (int i = 0; i < dataCount; i++)
                {
                    Transform t;
                    if (i < gridChildCount)
                        t = tGrid.GetChild(i);
                    else
                    {
                        // A new cell is loaded, parented to the grid and has its local scale reset
                        // to one after parenting.
                        t = UtilGO.Load("UI/UI_FeatureCell").transform;
                        t.SetParent(tGrid);
                        t.localScale = Vector3.one;
                    }
                    UI_FeatureCell uiFeatureCell = t.GetComponent<UI_FeatureCell>();
                    uiFeatureCell.Show(true, featuresData[i]);
                }

                for (int i = dataCount; i < gridChildCount; i++)
                {
                    tOldList.Add(tGrid.GetChild(i));
                }

                // Surplus cells are hidden before Destroy, because Unity only removes the object
                // at the end of the frame.
                foreach (Transform item in tOldList)
                {
                    UI_FeatureCell uiFeatureCell = item.GetComponent<UI_FeatureCell>();
                    uiFeatureCell.Show(false, null);
                    UnityEngine.Object.Destroy(item.gameObject);
                }

                UIGrid uIGrid = tGrid.GetComponent<UIGrid>();
                // The grid is enabled and repositioned after the cell count changes, so the rows
                // are laid out again.
                uIGrid.enabled = true;
                uIGrid.Reposition();
            }
            else
                gameObject.SetActive(isShow);
        }

        #region GenerateSpecificationDate
        /// <summary>
        /// Takes the id from unitInfo along with both its current and next level details;
        /// DetailNextLevel must exist even for Detail, because it is read before the loop.
        /// </summary>
        public static List<FeatureData> GenerateSpecificationDate(UI_UnitType unitType, ILevelUpInfo unitInfo, UIInfoType uiInfoType)
        {
            List<FeatureData> featuresData = new List<FeatureData>();
            UniLog.Log("unitType : " + unitType);

            GameUIData gameUIData;
            // Skill ids are named through SkillIDEnum and every other type through UnitIDEnum to
            // look up the GameUIData row.
            switch (unitType)
            {
                case UI_UnitType.Unit:
                case UI_UnitType.Mine:
                case UI_UnitType.Building:
                    gameUIData = GameUIData.Get(((UnitIDEnum)unitInfo.UnitID).ToString(), unitType.ToString(), uiInfoType);
                    break;
                case UI_UnitType.Skill:
                    gameUIData = GameUIData.Get(((SkillIDEnum)unitInfo.UnitID).ToString(), unitType.ToString(), uiInfoType);
                    break;
                default:
                    gameUIData = GameUIData.Get(((UnitIDEnum)unitInfo.UnitID).ToString(), unitType.ToString(), uiInfoType);
                    break;
            }

            Type type = typeof(GameUIData);
            var curLvDetail = unitInfo.DetailCurLevel.m_data;
            var nextLvDetail = unitInfo.DetailNextLevel.m_data;
            for (int i = 0; i < FeatureTypeCount; i++)
            {
                var eFeatureType = (FeatureType)i;
                FieldInfo fieldInfo = type.GetField(eFeatureType.ToString());

                // The flag field is unboxed as an int, so each GameUIData feature field must be an
                // int; a value of 1 means the panel shows that feature.
                if ((int)fieldInfo.GetValue(gameUIData) == 1)
                {
                    // A feature missing from a level dictionary falls back to the fixed value 333
                    // for the current level or 777 for the next.
                    float curLvVal = curLvDetail.ContainsKey(eFeatureType) ? curLvDetail[eFeatureType] : 333;
                    float nextLvVal = nextLvDetail.ContainsKey(eFeatureType) ? nextLvDetail[eFeatureType] : 777;

                    // Detail adds the current value alone. Upgrade adds the current value and the
                    // gain, so current 100 and next 120 give 100 and 20, while Exp gets only its
                    // current value. Any other info type adds nothing.
                    switch (uiInfoType)
                    {
                        case UIInfoType.Detail:
                            featuresData.Add(new FeatureData((FeatureType)i, ShowType.OneNbr, curLvVal));
                            break;
                        case UIInfoType.Upgrade:
                            if (eFeatureType == FeatureType.Exp)
                                featuresData.Add(new FeatureData((FeatureType)i, ShowType.AddOneNbr, curLvVal));
                            else
                                featuresData.Add(new FeatureData((FeatureType)i, ShowType.OneNbrAddOneNbr, curLvVal, nextLvVal - curLvVal));
                            break;
                        default:
                            break;
                    }
                }
            }

            return featuresData;
        }

        public static List<FeatureData> GenerateBuildingSpecificationDate(UI_BuildingType buildingType, BaseUnit unit, UIInfoType uiInfoType)
        {
            UnitIDEnum unitIDEnum = unit.unitID;

            List<FeatureData> featuresData = new List<FeatureData>();
            // In this method, GameUIData is looked up under the Building type name whatever
            // buildingType is.
            GameUIData gameUIData = GameUIData.Get(((UnitIDEnum)unitIDEnum).ToString(), UI_UnitType.Building.ToString(), uiInfoType);
            Type type = typeof(GameUIData);

            Type resClass = typeof(BuildingResLevelData);
            BuildingResLevelData curResLevelData = null;
            BuildingDefLevelData curDefLevelData = null;
            BuildingResLevelData nextResLevelData = null;
            BuildingDefLevelData nextDefLevelData = null;

            // buildingType picks which level data class the reflection below reads and loads that
            // class's entries for the unit's current and next level. Any other type logs a warning
            // and leaves the data null while keeping BuildingResLevelData as the class.
            switch (buildingType)
            {
                case UI_BuildingType.Res:
                    resClass = typeof(BuildingResLevelData);
                    curResLevelData = BuildingResLevelData.Get(unitIDEnum, unit.level);
                    nextResLevelData = BuildingResLevelData.Get(unitIDEnum, unit.nextLevel);
                    break;
                case UI_BuildingType.Def:
                    resClass = typeof(BuildingDefLevelData);
                    curDefLevelData = BuildingDefLevelData.Get(unitIDEnum, unit.level);
                    nextDefLevelData = BuildingDefLevelData.Get(unitIDEnum, unit.nextLevel);
                    break;
                default:
                    UniLog.LogWarning("buildingType : " + buildingType);
                    resClass = typeof(BuildingResLevelData);
                    break;
            }

            for (int i = 0; i < FeatureTypeCount; i++)
            {
                var featureType = (FeatureType)i;
                FieldInfo fieldInfo = type.GetField(featureType.ToString());

                if ((int)fieldInfo.GetValue(gameUIData) == 1)
                {
                    FieldInfo curMemberInfo = null;
                    switch (featureType)
                    {
                        // Capacity rows read from the building itself: Detail shows the current
                        // stored amount against the level's storage, and Upgrade shows the current
                        // storage and its increase. The unit is cast with as, so it must be a
                        // ResourceBuilding. These cases leave curMemberInfo null, so the
                        // reflection path below is skipped and the feature name is logged.
                        case FeatureType.CapacityCrystal:
                        case FeatureType.CapacityTi:
                        case FeatureType.CapacitySteel:
                        case FeatureType.CapacityUranium:
                            {
                                ResourceBuilding resourceBuilding = unit as ResourceBuilding;
                                switch (uiInfoType)
                                {
                                    case UIInfoType.Detail:
                                        featuresData.Add(new FeatureData(featureType, ShowType.OneNbrToOneNbr, resourceBuilding.currentResStorage, curResLevelData.Storage));
                                        break;
                                    case UIInfoType.Upgrade:
                                        featuresData.Add(new FeatureData(featureType, ShowType.OneNbrAddOneNbr, curResLevelData.Storage, nextResLevelData.Storage - curResLevelData.Storage));
                                        break;
                                }
                            }
                            break;
                        // Magic points map to the Storage field, the four production rates map to
                        // Production, and every other feature maps to a field named after it. If
                        // the class has no such field, GetField gives null and the feature is only
                        // logged.
                        case FeatureType.MagicPoint:
                            curMemberInfo = resClass.GetField("Storage");
                            break;
                        case FeatureType.ProductionRateCrystal:
                        case FeatureType.ProductionRateTi:
                        case FeatureType.ProductionRateSteel:
                        case FeatureType.ProductionRateUranium:
                            curMemberInfo = resClass.GetField("Production");
                            break;
                        default:
                            curMemberInfo = resClass.GetField(featureType.ToString());
                            break;
                    }

                    if (curMemberInfo != null)
                    {
                        object curFieldVal = null;
                        object nextFieldVal = null;

                        // The value is read from the level data object of the matching building
                        // type, and the next level is read only for Upgrade.
                        switch (buildingType)
                        {
                            case UI_BuildingType.Res:
                                curFieldVal = curMemberInfo.GetValue(curResLevelData);
                                if (uiInfoType == UIInfoType.Upgrade)
                                    nextFieldVal = curMemberInfo.GetValue(nextResLevelData);
                                break;
                            case UI_BuildingType.Def:
                                curFieldVal = curMemberInfo.GetValue(curDefLevelData);
                                if (uiInfoType == UIInfoType.Upgrade)
                                    nextFieldVal = curMemberInfo.GetValue(nextDefLevelData);
                                break;
                            default:
                                curFieldVal = curMemberInfo.GetValue(curResLevelData);
                                if (uiInfoType == UIInfoType.Upgrade)
                                    nextFieldVal = curMemberInfo.GetValue(nextResLevelData);
                                break;

                        }

                        // Only Int32 and float fields produce rows; fields of any other type are
                        // passed over.
                        Type fieldType = curMemberInfo.FieldType;
                        if (fieldType == typeof(Int32))
                        {
                            int curVal = (Int32)curFieldVal;
                            if (uiInfoType == UIInfoType.Detail)
                                AddFeatureData<int>(featuresData, featureType, uiInfoType, curVal);
                            else
                                if (uiInfoType == UIInfoType.Upgrade)
                                {
                                    int nextVal = (Int32)nextFieldVal;
                                    // The gain is next minus current, so 5 and 8 give 3.
                                    int gain = nextVal - curVal;
                                    AddFeatureData<int>(featuresData, featureType, uiInfoType, curVal, nextVal, gain);
                                }

                        }
                        if (fieldType == typeof(float))
                        {
                            float curVal = (float)curFieldVal;
                            if (uiInfoType == UIInfoType.Detail)
                                AddFeatureData<float>(featuresData, featureType, uiInfoType, curVal);
                            else
                                if (uiInfoType == UIInfoType.Upgrade)
                                {
                                    float nextVal = (float)nextFieldVal;
                                    float gain = nextVal - curVal;
                                    AddFeatureData<float>(featuresData, featureType, uiInfoType, curVal, nextVal, gain);
                                }
                        }
                    }
                    else
                        UniLog.Log("featureType : " + featureType.ToString());
                }
            }

            return featuresData;
        }

        /// <summary>
        /// Adds one row for the given info type. Detail shows the current value, and Upgrade shows
        /// the current value with gainVal, except for Exp, which shows nextLvVal alone. nextLvVal
        /// is used only for Exp, and other info types add nothing.
        /// </summary>
        private static void AddFeatureData<T>(List<FeatureData> featuresData, FeatureType featureType, UIInfoType uiInfoType, object curLvVal, object nextLvVal = null, object gainVal = null)
        {
            switch (uiInfoType)
            {
                case UIInfoType.Detail:
                    featuresData.Add(new FeatureData(featureType, ShowType.OneNbr, curLvVal));
                    break;
                case UIInfoType.Upgrade:
                    if (featureType == FeatureType.Exp)
                        featuresData.Add(new FeatureData(featureType, ShowType.AddOneNbr, nextLvVal));
                    else
                        featuresData.Add(new FeatureData(featureType, ShowType.OneNbrAddOneNbr, curLvVal, gainVal));
                    break;
            }
        }
        #endregion

    }

}
