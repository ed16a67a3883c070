/*
 * Keeps a player's level, experience, diamonds, medals and resource amounts. It also caches the
 * scene's buildings, and those caches decide how much of each resource can be stored and produced.
 * CachedBuildings sorts each scene building into a function-building map, per-type storage lists
 * and per-type production lists, and raises the activated resource type from the command center's
 * level. InitResBuildings then derives storage caps, production rates and each building's stored
 * amount from those lists. AddResource clamps each change to the cap and spreads the actual change
 * over the storage buildings, while BuildDone and UpgradeDone refresh the caches and totals for
 * one building and observers are told through the Action fields.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using ZenneRex.EasyJson;
using ZenneRex.GameServerSDK;
using valriren.GameServer;
using LitJson;
using valriren.GameServer.Models;
using System.Linq;

namespace valriren
{   
    [Serializable]
    public class UserAssets
    {
        public int Level;
        public int Exp;
        public int Diamond;
        public int Medal;

        /// <summary>
        /// Amount held of each resource, indexed by (int)ResourceType; the constructor sizes it to
        /// SiegeConfig.ResourceTypeNumber, but Load replaces it with whatever length the player
        /// data carries.
        /// </summary>
        public int[] Res;

        /// <summary>
        /// Function buildings keyed by UnitIDEnum name; created lazily with a null entry per
        /// SiegeConfig.FunctionBuildings id, so only those ids are ever stored.
        /// </summary>
        private Dictionary<string, CachedBuilding> mSingleBuildings;


        /// <summary>
        /// -1 means not read yet; the maxLevel getter fills it once from level data.
        /// </summary>
        private int mMaxLevel = -1;
        /// <summary>
        /// Each delegate starts as an empty lambda so it can be invoked without a null check.
        /// </summary>
        [EasyJsonExclude]
        public Action<ResourceType> OnResValueChanged = (a) => { };
        [EasyJsonExclude]
        public Action<int> OnDiamondValueChanged = (a) => { };
        [EasyJsonExclude]
        public Action<int> OnLevelUp = (a) => { };
        [EasyJsonExclude]
        public Action<int,int> OnExpChanged = (a,b) => { };
        [EasyJsonExclude]
        public Action<int> OnRatingChanged = (a) => { };


        //资源开启
        private int mResActived;
        [EasyJsonExclude]
        public Action<int> OnActiveResTypesChanged = (a) => { };


        /// <summary>
        /// Caps and production are sized here and never loaded from player data; they are rebuilt
        /// from the cached buildings.
        /// </summary>
        public UserAssets() {
            m_resProduction = new int[SiegeConfig.ResourceTypeNumber];
            ResMax = new int[SiegeConfig.ResourceTypeNumber];
            Level = 1;
            Res = new int[SiegeConfig.ResourceTypeNumber];
        }

        protected static readonly string saveFileName = "UserAssets.dat";


        /// <summary>
        /// Prefilling the keys lets CachedSingleBuilding ignore any building that is not a listed
        /// function building.
        /// </summary>
        void InitSingleBuilding() {
            if (mSingleBuildings == null)
            {
                mSingleBuildings = new Dictionary<string, CachedBuilding> ();
                List<UnitIDEnum> units = SiegeConfig.FunctionBuildings;
                for (int i = 0, count = units.Count; i < count; ++i) {
                    mSingleBuildings.Add (units [i].ToString (), null);
                }
            }
        }

        /// <summary>
        /// Replaces the entry for a listed function building, so the map holds the last building
        /// seen for each id.
        /// </summary>
        void CachedSingleBuilding(CachedBuilding b) {
            InitSingleBuilding ();
            if(b != null)
            {
                var key = b.id.ToString();
                if (mSingleBuildings.ContainsKey(key))
                {
                    mSingleBuildings[key] = b;
                }
            }
        }

        /// <summary>
        /// Returns null before anything is cached, for ids not in the function list, and for listed
        /// ids no building has filled yet.
        /// </summary>
        public CachedBuilding GetSingleBuilding(UnitIDEnum id) {
            if (mSingleBuildings == null) {
                return null;
            }

            string key = id.ToString ();
            if (mSingleBuildings.ContainsKey(key))
            return mSingleBuildings[key];
            return null;
        }

        /// <summary>
        /// Offers the building to all three caches; each keeps it only if it fits (listed function
        /// id, storage building or production building).
        /// </summary>
        void ModifyCachedBuilding(CachedBuilding b) {
            if (b == null) {
                return;
            }

            CachedSingleBuilding (b);
            CachedReserveBuilding (b);
            CachedProductionBuilding (b);
        }

        /// <summary>
        /// Must run before InitResBuildings, which reads the storage and production lists filled
        /// here.
        /// </summary>
        public void CachedBuildings(CachedSceneData sceneData) {
            List<CachedBuilding> builds = sceneData.buildings;
            for (int i = 0, count = builds.Count; i < count; ++i) {
                ModifyCachedBuilding (builds [i]);
                ActiveRes (builds [i]);
            }

        }


        /// <summary>
        /// Caching comes before ModifyResMax and RefreshResProduction so the finished building is
        /// counted in the recomputed cap and production.
        /// </summary>
        public void BuildDone(BaseUnit u) {
            ActiveRes (u);
            ModifyCachedBuilding (u.cacheData);
            ModifyResMax (u);
            RefreshResProduction (u);
        }

        /// <summary>
        /// Same steps as BuildDone; the new level in cacheData is what changes the looked-up
        /// storage and production values.
        /// </summary>
        public void UpgradeDone(BaseUnit u) {
            ActiveRes (u);
            ModifyCachedBuilding (u.cacheData);
            ModifyResMax (u);
            RefreshResProduction (u);
        }

        void ActiveRes(BaseUnit b) {
            ActiveRes (b.cacheData);
        }


        /// <summary>
        /// Only the command center's level unlocks resource types; other buildings are ignored.
        /// </summary>
        void ActiveRes(CachedBuilding b) {
            if (b.id != UnitIDEnum.US_CommandCenter) {
                return;
            }

            ActiveResByLevel (b.level);
        }

        /// <summary>
        /// Picks the highest-ordered ResourceType whose unlock level is at most lvl, then raises
        /// ResActived to it without lowering it. Example: if one type unlocks at level 1 and a
        /// later-ordered one at 3, a level-2 center activates up to the first and a level-3 center
        /// up to the second.
        /// </summary>
        private void ActiveResByLevel(int lvl)
        {
            ResourceType typeActived = ResourceType.None;
            var mapAll = ResourceUnlockData.GetAll(false);
            foreach (var item in mapAll)
            {
                var lvlUnlocked = item.Value.Level;
                if (lvlUnlocked <= lvl && item.Value.ID > typeActived)
                {
                    typeActived = item.Value.ID;
                }
            }
            ActiveRes(typeActived, true);
        }

        #region Core

        /// <summary>
        /// With null player data the constructor defaults stay (level 1, all resources zero).
        /// Fields are set directly, so no change events fire.
        /// </summary>
        public static UserAssets Load(valriren.GameServer.Models.Player playerdata)
        {
            UniLog.Log("Load UserAssets");
            UserAssets assets = new UserAssets();
            if (playerdata != null)
            {
                assets.Level = playerdata.level;
                assets.Exp = playerdata.exp;
                assets.Diamond = playerdata.diamond;
                assets.Medal = playerdata.medal;
                assets.Res = playerdata.resources.ToArray();
            }

            return assets;
        }

		#endregion Core

        public int GetResource(ResourceType type) {
            return Res [(int)type];
        }

        /// <summary>
        /// Example: with a cap of 1000, 950 held and n = 100, Res becomes 1000 and only the actual
        /// change of 50 is spread over the storage buildings. The event fires whenever n is
        /// nonzero, even if clamping left the amount unchanged.
        /// </summary>
        public void AddResource(ResourceType type, int n) {   
            int index = (int)type;
            int old = Res [index];
            // Until InitResBuildings sets the caps, ResMax is zero, so any addition clamps the
            // amount to 0.
            Res [index] = Mathf.Clamp (Res [index] + n, 0, GetResourceMaxStorage (type));
            ReserveResource (type, Res [index] - old);
            if (n != 0)
            {
                OnResValueChanged(type);
            }
        }

        /// <summary>
        /// The event receives the new total, not n.
        /// </summary>
        public void AddRating(int n){
            Medal += n;
            OnRatingChanged(Medal);
        }

        /// <summary>
        /// Goes through the diamond property so OnDiamondValueChanged fires; the value is not
        /// clamped.
        /// </summary>
        public void AddDiamond(int n) {
            diamond += n;
        }

        public void CostDiamond(int n) {
            AddDiamond (-n);
        }

        /// <summary>
        /// Sends a cheat command to the game server and changes the local balance only in the
        /// callback when the response code is 0; any other code only writes a log line.
        /// </summary>
        public void AddDiamondByCheat(int n){
            var addDiamondCheat = new CheatRequest();
            addDiamondCheat.command = "addDiamond";
            addDiamondCheat.parameters = new List<object>{n};
            GameServerAPI.Client.Game<CheatResponse>(addDiamondCheat, (response) =>
                {
                    if (response.ret == 0){
                        AddDiamond(n);
                }else{
                    UniLog.Log("Add Diamond Failed");
                        }
                 }, null);
        }

        /// <summary>
        /// Nothing changes at the maximum level. Example: at level 1 needing 100, holding 80 and
        /// adding 50 gives 130, so Exp drops to 30 and the level becomes 2; if level 2 needs 200
        /// the loop stops and OnExpChanged gets (30, 200).
        /// </summary>
        public void AddExp(int n) {
            if (Level < maxLevel) {
                Exp += n;
                int max = GetExpOfLevel (Level);
                // One large gain can pass several levels, firing OnLevelUp at each step; a level
                // without data needs int.MaxValue, which ends the loop.
                while (Level < maxLevel) {
                    if (Exp < max) {
                        break;
                    }
                    Exp -= max;
                    LevelUp (1);
                    max = GetExpOfLevel (Level);
                }
                OnExpChanged (Exp, max);
            }
        }

        /// <summary>
        /// True only while the current level is strictly below lvl.
        /// </summary>
        public bool CheckLevelLimit(int lvl){
            return Level < lvl;
        }

        public void LevelUp(int lvl) {
            SetLevel (Level + lvl);
        }

        public void SetLevel(int lvl) {
            // Clamped to 1..maxLevel, and OnLevelUp fires even when the level did not change.
            Level = Mathf.Clamp (lvl, 1, maxLevel);
            OnLevelUp (Level);
        }

        /// <summary>
        /// Read from the level-1 row of level data and cached per instance.
        /// </summary>
        int maxLevel {
            get {
                if (mMaxLevel == -1) {
                    mMaxLevel = UserLevelData.Get (1).MaxLevel;
                }

                return mMaxLevel;
            }
        }

        [EasyJsonExclude]
        public int MaxExpOfCurrentLv {
            get {
                return GetExpOfLevel (Level);
            }
        }

		/// <summary>
		/// int.MaxValue for a missing level makes that threshold unreachable.
		/// </summary>
		int GetExpOfLevel(int lvl) {
			UserLevelData data = UserLevelData.Get (lvl);
			if (data == null) {
				return int.MaxValue;
			}
			return data.Exp;
		}

		#region Diamond

        /// <summary>
        /// Setting through this property fires OnDiamondValueChanged; writing the Diamond field
        /// does not.
        /// </summary>
        [EasyJsonExclude]
        public int diamond
        {
            get {
                return Diamond;
            }
            set {
                Diamond = value;
                OnDiamondValueChanged (Diamond);
            }
        }
      

		#endregion Diamond


		#region resources

        /// <summary>
        /// These setters clamp to the cap and fire OnResValueChanged, but unlike AddResource they
        /// do not spread the change into building storage.
        /// </summary>
        [EasyJsonExclude]
		public int crystal
		{
			get {
				return Res [(int)ResourceType.Crystal];
			}
			set {
				Res [(int)ResourceType.Crystal] = Mathf.Clamp(value, 0, GetResourceMaxStorage(ResourceType.Crystal));
				OnResValueChanged (ResourceType.Crystal);
			}
		}
        [EasyJsonExclude]
		public int titanium
		{
			get {
				return Res [(int)ResourceType.Titanium];
			}
			set {
				Res [(int)ResourceType.Titanium] = Mathf.Clamp(value, 0, GetResourceMaxStorage(ResourceType.Titanium));
				OnResValueChanged (ResourceType.Titanium);
			}
		}
        [EasyJsonExclude]
		public int uranium
		{
			get {
				return Res [(int)ResourceType.Uranium];
			}
			set {
				Res [(int)ResourceType.Uranium] = Mathf.Clamp(value, 0, GetResourceMaxStorage(ResourceType.Uranium));
				OnResValueChanged (ResourceType.Uranium);
			}
		}
        [EasyJsonExclude]
		public int iron
		{
			get {
				return Res [(int)ResourceType.Iron];
			}
			set {
				Res [(int)ResourceType.Iron] = Mathf.Clamp(value, 0, GetResourceMaxStorage(ResourceType.Iron));
				OnResValueChanged (ResourceType.Iron);
			}
		}

		/// <summary>
		/// Storage cap per resource type, rebuilt by ModifyResMax from the cached storage
		/// buildings.
		/// </summary>
		int[] ResMax;

		public int GetResourceMaxStorage(ResourceType resType) {
			return ResMax [(int)resType];
		}

		/// <summary>
		/// Fires OnResValueChanged so listeners also see cap changes.
		/// </summary>
		public void AddResourceMaxStorage(ResourceType resType, int n) {
			ResMax [(int)resType] += n;
			OnResValueChanged (resType);
		}

		public void ResetMaxStorage(ResourceType t) {
			ResMax [(int)t] = 0;
		}

        /// <summary>
        /// Index i is read as (ResourceType)i. Zero and negative entries are skipped, and each
        /// charge goes through AddResource, so it clamps at 0 and is taken out of building storage.
        /// </summary>
        public void CostRes(List<int> cost) {
            if (cost == null)
            {
                UniLog.LogError("cost array is NULL.");
                return;
            }

            for (int i = 0, count = cost.Count; i < count; ++i) {
                if (cost [i] > 0) {
                    AddResource ((ResourceType)i, -cost [i]);
                }
            }
        }

		public void CostRes(int[] cost) {
			if (cost == null)
			{
				UniLog.LogError("cost array is NULL.");
				return;
			}

			for (int i = 0, count = cost.Length; i < count; ++i) {
				if (cost [i] > 0) {
					AddResource ((ResourceType)i, -cost [i]);
				}
			}
		}

		/// <summary>
		/// The reverse of CostRes: positive entries are added back, limited by the cap.
		/// </summary>
		public void ReturnRes(int[] cost) {
			if (cost == null)
			{
				UniLog.LogError("cost array is NULL.");
				return;
			}

			for (int i = 0, count = cost.Length; i < count; ++i) {
				if (cost [i] > 0) {
					AddResource ((ResourceType)i, cost [i]);
				}
			}
		}


		#endregion resources


		#region 资源类型开关
		/// <summary>
		/// 指定地图可生产的最大资源类型
		/// </summary>
		/// <value>The index of the res actived.</value>
        [EasyJsonExclude]
		public int ResActived
		{
			get{return mResActived;} 
			set{mResActived = value;} 
		}

		/// <summary>
		/// With bChecked the value only rises; without it any value is written, including a lower
		/// one. The event fires only when a value is written.
		/// </summary>
		public void ActiveRes(ResourceType _newIndex, bool bChecked = false) {
            
			if (bChecked)
			{
                if (ResActived >= (int)_newIndex)
			    {
                    return;
			    }
			}
			ResActived = (int) _newIndex;
			OnActiveResTypesChanged (ResActived);

		}

		/// <summary>
		/// Activation follows enum order: every type at or below ResActived counts as active.
		/// </summary>
		public bool IsResActived(ResourceType type) {
			return type <= (ResourceType) ResActived;
		}

        public bool IsResActived(int type)
        {
            return type <= ResActived;
        }
		#endregion

		#region Resource Production

		/// <summary>
		/// Production per resource type, summed by RefreshResProduction from the production
		/// buildings' level data.
		/// </summary>
		int[] m_resProduction;

		void InitResProduction() {
            foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            {
                if (type != ResourceType.None)
                {
                    RefreshResProduction(type);
                }
            }
        }

		/// <summary>
		/// Production buildings per resource type; ClearProductionBuildings drops it, and it is
		/// rebuilt empty on next use.
		/// </summary>
		Dictionary<ResourceType, List<CachedBuilding>> m_resProductionBuildings;

        public void ClearProductionBuildings()
        {
            m_resProductionBuildings = null;
        }

		public void ResetResProduction() {
			for (int i = 0; i < m_resProduction.Length; ++i) {
				m_resProduction [i] = 0;
			}
		}

		public void ResetResProduction(ResourceType t) {
			m_resProduction [(int)t] = 0;
		}

		/// <summary>
		/// Only non-storage buildings tied to a resource type change production.
		/// </summary>
		void RefreshResProduction(BaseUnit u) {
			BuildingData buildingData = BuildingData.Get (u.unitID);
			if (buildingData == null || buildingData.Reserve == SiegeConfig.TRUE ||
				buildingData.ResType == ResourceType.None) {
				return;
			}
			RefreshResProduction (buildingData.ResType);
		}

		/// <summary>
		/// Recomputes the production of t from scratch over the cached production buildings. If
		/// the production cache is empty, the production of t is zero.
		/// </summary>
		void RefreshResProduction(ResourceType t) {
			if (t == ResourceType.None) {
				return;
			}
			ResetResProduction (t);
			// Gives every non-None type a list, so the lookup below cannot miss.
			InitProductionBuildingCachedDict ();
			List<CachedBuilding> list = m_resProductionBuildings [t];
           
			for (int i = 0; i < list.Count; ++i) {
				CachedBuilding b = list [i];
				if (b == null) {
					continue;
				}
				BuildingResLevelData data = BuildingResLevelData.Get (b.id, b.level);
				if (data == null) {
					continue;
				}
				//资源产量
                AddResourceProduction(t, data.Production);
			}
		}

		/// <summary>
		/// Buildings whose data is not marked Reserve count as producers of their ResType.
		/// </summary>
		public void CachedProductionBuilding(CachedBuilding b) {
			if (b == null) {
				return;
			}
			BuildingData d = BuildingData.Get (b.id);
			if (d != null && d.Reserve == SiegeConfig.FALSE) {
				CachedProductionBuilding (d.ResType, b);
			}
		}

		void InitProductionBuildingCachedDict(){
			if (m_resProductionBuildings == null) {
				m_resProductionBuildings = new Dictionary<ResourceType, List<CachedBuilding>> ();
				foreach (ResourceType type in Enum.GetValues(typeof(ResourceType))) {
					if (type != ResourceType.None) {
						m_resProductionBuildings.Add (type, new List<CachedBuilding> ());
					}
				}
			}
		}

		/// <summary>
		/// Skips duplicates and buildings still in the Building state; a later call can add such a
		/// building once its state has changed.
		/// </summary>
		void CachedProductionBuilding(ResourceType t, CachedBuilding b) {
            if (t == ResourceType.None)
            {
                return;
            }
			if (m_resProductionBuildings == null) {
				InitProductionBuildingCachedDict ();
			}
			if (m_resProductionBuildings [t].Contains (b)) {
				return;
			}
			if (b.state == DefenseBuildingState.Building) {
				return;
			}
			m_resProductionBuildings [t].Add (b);
		}

		public int GetResourceProduction(ResourceType resType) {
			return m_resProduction [(int)resType];
		}

		/// <summary>
		/// Adds to the stored rate; RefreshResProduction zeroes the rate first so buildings are not
		/// counted twice.
		/// </summary>
		public void AddResourceProduction(ResourceType resType, int n) {
			m_resProduction [(int)resType] += n;

		}



		#endregion Resource Production


		#region Resource Storage


		/// <summary>
		/// All three steps read the lists filled by CachedBuildings; the cap and storage steps
		/// index mReserveBuildings for every type, so each type needs a list there.
		/// </summary>
		public void InitResBuildings() {
			InitResMax ();
            InitResProduction();
            InitResStorage();
        }

        void InitResMax() {
            foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            {
                if (type != ResourceType.None)
                {
                    ModifyResMax(type); 
                }
            }
        }

		/// <summary>
		/// Zeroes each storage building's amount, then spreads the current total from Res back over
		/// them, so per-building storage is rebuilt from the totals.
		/// </summary>
		void InitResStorage() 
        {
            foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
            {
                if (type != ResourceType.None)
                {
			        InitResStorage (type);
			        ReserveResource (type, GetResource (type));
                }
            }
		}


		void InitResStorage(ResourceType t) {
            if (t == ResourceType.None)
            {
                return;
            }
            for (int i = 0, count = mReserveBuildings[t].Count; i < count; ++i)
            {
				CachedBuilding b = mReserveBuildings [t] [i];
                if (b == null)
                {
                    continue;
                }
                // The command center keeps a separate amount per type in storages; other buildings
                // keep one storage value for their single type.
                if (b.id == UnitIDEnum.US_CommandCenter)
                {
                    b.storages[(int)t] = 0;
                }
                else
                {
				    b.storage = 0;
                }
			}
		}

		/// <summary>
		/// The command center stores every type, so its change recomputes every cap; other
		/// buildings matter only as storage buildings of a type.
		/// </summary>
		void ModifyResMax(BaseUnit u) {
			if (u.cacheData != null && u.cacheData.id == UnitIDEnum.US_CommandCenter) {
				InitResMax ();
				return;
			}
			BuildingData buildingData = BuildingData.Get (u.unitID);
			if (buildingData == null || buildingData.Reserve != SiegeConfig.TRUE ||
				buildingData.ResType == ResourceType.None) {
				return;
			}
			ModifyResMax (buildingData.ResType);
		}

		/// <summary>
		/// Recomputes the cap from zero as the sum of each cached storage building's level storage,
		/// e.g. a center storing 500 of t plus two depots of 1000 gives 2500; expects a list for t
		/// in mReserveBuildings.
		/// </summary>
		void ModifyResMax(ResourceType t) {
            if (t == ResourceType.None)
            {
                return;
            }
			ResetMaxStorage (t);

            for (int i = 0, count = mReserveBuildings[t].Count; i < count; ++i)
            {
				CachedBuilding b = mReserveBuildings [t] [i];
                if (b == null)
                {
                    continue;
                }
				BuildingResLevelData data = BuildingResLevelData.Get (b.id, b.level);
                if (data == null)
                {
                    continue;
                }
                if (b.id == UnitIDEnum.US_CommandCenter)
                {
                    AddResourceMaxStorage(t, data.Storages[(int)t]);
                }
                else
                {
				    AddResourceMaxStorage(t, data.Storage);
                }
			}
		}

		/// <summary>
		/// Storage buildings per resource type; the command center appears in every type's list.
		/// </summary>
		Dictionary<ResourceType, List<CachedBuilding>> mReserveBuildings;
        public void ClearReserveBuildings()
        {
            mReserveBuildings = null;
        }

		public void CachedReserveBuilding(CachedBuilding b) {
			if (b == null) {
				return; 
			}



            if (b.id == UnitIDEnum.US_CommandCenter)
            {
                foreach (ResourceType type in Enum.GetValues(typeof(ResourceType)))
                {
                    if (type != ResourceType.None)
                    {
                        CachedReserveBuilding (type, b);
                    }
                }
            }
            else
            {
    			BuildingData d = BuildingData.Get (b.id);
    			if (d != null && d.Reserve == SiegeConfig.TRUE) {
    				CachedReserveBuilding (d.ResType, b);
    			}
            }
		}

		/// <summary>
		/// A building is kept once per type, and buildings still under construction are left out.
		/// </summary>
		void CachedReserveBuilding(ResourceType t, CachedBuilding b) {
            if (t == ResourceType.None)
            {
                return;
            }
			if (mReserveBuildings == null) {
				mReserveBuildings = new Dictionary<ResourceType, List<CachedBuilding>> ();
			}

			if (!mReserveBuildings.ContainsKey (t)) {
				mReserveBuildings.Add (t, new List<CachedBuilding> ());
			}
			
			if (mReserveBuildings [t].Contains (b)) {
				return;
			}

			if (b.state == DefenseBuildingState.Building) {
				return;
			}
			
			mReserveBuildings [t].Add (b);
		}

		/// <summary>
		/// Only the per-building split changes here; Res is not touched. If no storage building is
		/// cached for t, an error is logged and nothing is placed.
		/// </summary>
		public void ReserveResource(ResourceType t, int n) {
            if (n == 0)
            {
                return;
            }

			if (mReserveBuildings == null || !mReserveBuildings.ContainsKey (t) || mReserveBuildings [t].Count <= 0) {
				UniLog.LogErrorFormat ("ResourceType[{0}] 's reserve building NOT FOUND !!!", t);
				return;
			}

			// n > 0 measures free space, n < 0 measures what each building holds.
			List<CachedBuilding> list = SortReserveValid (t, n > 0);

			DevideIntoReserve (t, n, list);
		}

		/// <summary>
		/// Writes capacity onto each building as working state for DevideIntoReserve, and returns
		/// only buildings with capacity above zero.
		/// </summary>
		List<CachedBuilding> SortReserveValid (ResourceType t, bool bAdd) {
			List<CachedBuilding> list = new List<CachedBuilding> ();

			for (int i = 0, count = mReserveBuildings[t].Count; i < count; ++i) {
				CachedBuilding b = mReserveBuildings [t] [i];
                if (b == null)
                {
                    continue;
                }

                if (bAdd)
                {
				    BuildingResLevelData data = BuildingResLevelData.Get (b.id, b.level);
                    if (data == null)
                    {
                        continue;
                    }
                    if (b.id == UnitIDEnum.US_CommandCenter)
                    {
                        b.capacity = data.Storages[(int)t] - b.storages[(int)t];
                    }
                    else
                    {
				        b.capacity = data.Storage - b.storage;
                    }
                }
                else
                {
                    if (b.id == UnitIDEnum.US_CommandCenter)
                    {
                        b.capacity = b.storages[(int)t];
                    }
                    else
                    {
                        b.capacity = b.storage;
                    }
                }

				if (b.capacity > 0) {
					list.Add (b);
				}
			}

			// Smallest first, so list[0] limits each round's even share.
			list.Sort ((a, b) => a.capacity.CompareTo(b.capacity));


			return list;
		}


		/// <summary>
		/// Fills buildings in even rounds. Example: placing 250 into capacities 50, 200 and 300,
		/// round one gives each min(50, 250/3 = 83) = 50, leaving 100, and drops the full first
		/// building. Round two gives each min(150, 100/2 = 50) = 50, so the shares end as 50, 100
		/// and 100.
		/// </summary>
		void DevideIntoReserve(ResourceType t, int n, List<CachedBuilding> list) {
            if (n == 0)
            {
                return;
            }
			if (list.Count <= 0) {
				return;
			}

			// Storage rises when adding and falls when removing, while capacity always falls.
			int bCost = n <= 0 ? -1 : 1;

			int remain = Mathf.Abs (n);
			while (true) {
                UniLog.LogFormat("----------- Devide {0} into {1} reserves", remain, list.Count);

				if (list.Count <= 0) {
					break;
				}

				int minCapcaity = list [0].capacity;
				int average = remain / list.Count;
				int increment = Mathf.Min (minCapcaity, average);
				// At least 1, so when remain is below the list count a share of 0 still moves
				// single units until remain reaches 0.
				increment = Mathf.Max (increment, 1);

				UniLog.LogFormat("----------- minCapcaity: {0}, avarage: {1} , increment: {2}", minCapcaity, average, increment );

				for (int i = 0, count = list.Count; i < count; ++i) {
                    if (list[i].id == UnitIDEnum.US_CommandCenter)
                    {
                        list[i].storages[(int)t] += (increment * bCost);
                    }
                    else
                    {
					    list [i].storage += increment * bCost;
                    }
					list [i].capacity -= increment;
					remain -= increment;

					// Stopping mid-round leaves later buildings with one increment less than
					// earlier ones.
					if (remain <= 0) {
						break;
					}
				}

				if (remain <= 0) {
					break;
				}

				// Full or emptied buildings leave the list; the rest keep their order because each
				// got the same increment. If every building fills before remain reaches 0, the
				// loop ends and the rest is not placed.
				for (int i = list.Count - 1; i >= 0; --i) {
					if (list [i].capacity <= 0) {
						list.RemoveAt (i);
					}
				}
			}

		}


		#endregion Resource Storage
    }
}
