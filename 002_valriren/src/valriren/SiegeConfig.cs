using System.Collections.Generic;
using UnityEngine;

namespace valriren
{
    /// <summary>
    /// What the game shows for one resource type: its sprite, the effect played when it is
    /// collected and the feature row that lists its storage.
    /// </summary>
    public class ResourceTypeInfo
    {
        public ResourceTypeInfo(string icon, string collectEffect, FeatureType featureType)
        {
            this.icon = icon;
            this.collectEffect = collectEffect;
            this.featureType = featureType;
        }

        public readonly string icon;
        public readonly string collectEffect;
        public readonly FeatureType featureType;
    }

    /// <summary>
    /// The game's fixed settings: scene names, singleton roots, prefab paths, layers, tags and the
    /// resource types.
    /// </summary>
    public static class SiegeConfig
    {
        #region Scenes
        public const string StartScene = "Start";
        public const string OpeningScene = "Opening";
        public const string MainMenuScene = "MainMenu";
        public const string EarthScene = "Earth";
        public const string HomeLandScene = "HomeLand";
        /// <summary>
        /// LevelController tells game types apart by scene name, so this one holds "SandBox".
        /// </summary>
        public const string SandBoxScene = "SandBox";
        public const string SyncPvpMenuScene = "SyncPvpMenu";
        /// <summary>
        /// The map of the player's main base, also played when others attack or visit it; its name
        /// holds "PVP", which makes it an asynchronous PvP level for LevelController.
        /// </summary>
        public const string MainBaseDefenseMap = "PVP_MainBaseDefense";
        public const int MainBaseId = 1;

        /// <summary>
        /// The default layout of a defense map (buildings, teams, ruins), loaded with
        /// UtilProfileLoader; by map id or by scene name.
        /// </summary>
        public static string GetDefenseMapConfigFiles(int mapId)
        {
            return "Config/DefenseMap/" + mapId;
        }

        public static string GetDefenseMapConfigFiles(string levelName)
        {
            return "Config/DefenseMap/" + levelName;
        }
        #endregion

        #region Singleton roots (the names of LevelSingleton and GlobalSingleton)
        public const string levelSingletonRoot = "LevelSingleton";
        public const string globalSingletonRoot = "GlobalSingleton";
        #endregion

        #region Values stored as numbers in the config tables
        public const int TRUE = 1;
        public const int FALSE = 0;
        #endregion

        #region Battle
        /// <summary>
        /// The size of one grid cell in logic units (the 48-unit tile of RhombusGridGraph), to turn
        /// ranges into cell counts.
        /// </summary>
        public const float gridSize = 48f;
        /// <summary>
        /// The z at which the 2D map lies.
        /// </summary>
        public const float ZofMap = 0f;
        public const float AsyncPvpBattleTimeLimit = 180f;
        public const float soundMaxDistance = 1500f;
        public static bool usePlayerCommand = true;
        public static bool hideChunkObjectInHierarchy = true;
        public static bool hideProjectileObjectInHierarchy = true;

        public static readonly List<UnitIDEnum> FunctionBuildings = new List<UnitIDEnum>
        {
            UnitIDEnum.US_CommandCenter,
            UnitIDEnum.US_MilitaryAcademy,
            UnitIDEnum.US_TechCenter,
            UnitIDEnum.US_Schoolfield,
            UnitIDEnum.US_Outpost,
            UnitIDEnum.US_Zeppelin,
        };
        #endregion

        #region Resources
        /// <summary>
        /// Crystal, Titanium, Iron and Uranium: the ResourceType values 0 to 3, which index the
        /// resource arrays.
        /// </summary>
        public const int ResourceTypeNumber = 4;

        public static readonly Dictionary<ResourceType, ResourceTypeInfo> ResourcesInfo = new Dictionary<ResourceType, ResourceTypeInfo>
        {
            { ResourceType.Crystal, new ResourceTypeInfo("res_crystal", "Effects/UI/ResCollect_Crystal", FeatureType.CapacityCrystal) },
            { ResourceType.Titanium, new ResourceTypeInfo("res_titanium", "Effects/UI/ResCollect_Titanium", FeatureType.CapacityTi) },
            { ResourceType.Iron, new ResourceTypeInfo("res_iron", "Effects/UI/ResCollect_Iron", FeatureType.CapacitySteel) },
            { ResourceType.Uranium, new ResourceTypeInfo("res_uranium", "Effects/UI/ResCollect_Uranium", FeatureType.CapacityUranium) },
        };
        #endregion

        #region Layers and tags
        public const string layer_Unit = "Unit";
        public const string layer_Unit_Fly = "Unit_Fly";
        public const string layer_Building = "Building";

        public static readonly int DefaultLayerMask = 1 << 0;
        public static readonly int UILayerMask = 1 << LayerMask.NameToLayer("UI");
        public static readonly int EasyTouchGUILayerMask = 1 << LayerMask.NameToLayer("UI");
        public static readonly int UnitLayerMask = 1 << LayerMask.NameToLayer(layer_Unit) | 1 << LayerMask.NameToLayer(layer_Unit_Fly);
        public static readonly int MovingUnitLayerMask = 1 << LayerMask.NameToLayer(layer_Unit) | 1 << LayerMask.NameToLayer(layer_Unit_Fly);
        public static readonly int TeamUnitsLayerMask = 1 << LayerMask.NameToLayer(layer_Unit) | 1 << LayerMask.NameToLayer(layer_Unit_Fly);
        public static readonly int BuildingLayerMask = 1 << LayerMask.NameToLayer(layer_Building);
        public static readonly int DefenseLayerMask = 1 << LayerMask.NameToLayer(layer_Building);

        /// <summary>
        /// Unit tags are the names of PlayerTag (BaseUnit.Tag, Player.playerTagStr).
        /// </summary>
        public const string tagOfPlayer = "Player";
        public const string tagOfAI = "PlayerAI";
        public const string tagOfGuide = "Guide";
        #endregion

        #region UI
        /// <summary>
        /// The z of the UI camera in the phone layout the UI was designed for; UIAdapter and
        /// UI_ModalBg move by the difference.
        /// </summary>
        public const float PhoneDesignCameraZ = -700f;

        /// <summary>
        /// True while the current touch is over an NGUI widget, so that the map ignores it.
        /// </summary>
        public static bool isTouchingUI
        {
            get { return UICamera.isOverUI; }
        }

        public const string LanguageName_EN = "English";
        public const string LanguageName_CHS = "Chinese";
        public const string LanguageName_Default = LanguageName_EN;

        public const string UIPrefab_Battle = "UI/Battle/UIBattle";
        public const string UIPrefab_BattlePause = "UI/Battle/BattlePause";
        public const string UIPrefab_Summary = "UI/UISummary";
        public const string UIPrefab_TacticsCamera = "UI/Battle/TacticsCamera";
        public const string UIPrefab_MiniMapIcon = "UI/Battle/MiniMapIcon";
        public const string UIPrefab_MiniMapHintIcon = "UI/Battle/MiniMapHintIcon";
        public const string UIPrefab_MinimapTeamIcon = "UI/Battle/MiniMapTeamIcon";
        public const string UIPrefab_TeamIcon = "UI/Battle/TeamIcon";
        public const string UIPrefab_TeamHoldOn = "UI/Battle/TeamHoldOn";
        public const string UIPrefab_TeamPutInAreaHead = "UI/Battle/TeamPutInAreaHead";
        public const string UIPrefab_UnitHint = "UI/Battle/UnitHint";
        public const string UIPrefab_UnitHp = "UI/Battle/UnitHp";
        public const string UIPrefab_UnitLine = "UI/Battle/UnitLine";
        public const string UIPrefab_UnitSelect = "UI/Battle/UnitSelect";
        public const string UIPrefab_UnitSkillTip = "UI/Battle/UnitSkillTip";
        public const string UIPrefab_MouseArrow = "UI/Battle/MouseArrow";
        public const string UIPrefab_LabelTip = "UI/Common/LabelTip";
        public const string UIPrefab_UserInfo = "UI/Common/UserInfo";
        public const string UIPrefab_ResourceCollect = "UI/Common/ResourceCollect";
        public const string UIPrefab_UnitUpgrade = "UI/SoldierUpgrade/UnitUpgrade";
        public const string UIPrefab_Guide = "UI/Guide/Guide";
        public const string UIPrefab_GuideView = "UI/Guide/GuideView";
        public const string UIPrefab_OpeningItem = "UI/Opening/OpeningItem";
        public const string UIPrefab_DebugItem = "UI/Debug/DebugItem";
        public const string UIPrefab_EarthUnitOptionItem = "UI/Earth/UnitOptionItem";
        public const string UIPrefab_EarthSkillOptionItem = "UI/Earth/SkillOptionItem";
        public const string UIPrefab_DefenseBuildingItem = "UI/Defense/DefenseBuildingItem";
        public const string UIPrefab_DBUpgradeableTip = "UI/Defense/UpgradeableTip";
        public const string UIPrefab_BattleLogItem = "UI/Defense/BattleLogItem";
        public const string UIPrefab_Outpost = "UI/Defense/Outpost";
        public const string UIPrefab_OutpostTeamLeaderItem = "UI/Defense/OutpostTeamLeaderItem";
        public const string UIPrefab_Leaderboard = "UI/Defense/Leaderboard";
        public const string UIPrefab_Leaderboard_PlayerItem = "UI/Defense/LeaderboardPlayerItem";
        public const string UIPrefab_Scout_CommanderListItem = "UI/Scout/CommanderListItem";
        #endregion
    }
}
