/*
 * Builds small random PVE levels from data tables, driven by a "mighty" power value and a
 * PseudoRandom seed. Create and GenConfigInEditor place the mighty in a tier of the sorted map
 * Mighty values and pick one map from that tier, returning only the map id and name.
 * RandomPVEMiniLevelCfg then fills that map with a resource center, defense buildings and unit
 * teams, spending the power budget on building levels and units. Level-exp tables are cached in
 * static fields as cumulative sums. MightyArray must be built, through Create or
 * GenConfigInEditor, before RandomMap or the map-name filter index it.
 */
using UnityEngine;


using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using valriren.UI.Framework;
using ZenneRex.EasyJson;
namespace valriren
{
	public class MiniLevelGenerator
	{
		public static readonly string configFile = "Config/MiniLvGenConfig";

		/// <summary>
		/// Mighty values of all RandomPVEMapData rows, sorted ascending; built lazily and indexed
		/// by the map-selection helpers.
		/// </summary>
		private static int[] MightyArray = null;
		private static int[] BaseCup = null;
		/// <summary>
		/// Cumulative user-level exp: index 0 is 0 and index i sums the Exp of levels 1..i.
		/// </summary>
		private static int[] UserLvExp = null;
		/// <summary>
		/// Shared slot overwritten by Create, CreateByIndex and GenConfigInEditor;
		/// RandomPVEMiniLevelCfg uses its own local of the same name.
		/// </summary>
		private static MiniLVResultConfig MiniLevelCfg = null;
		/// <summary>
		/// Cumulative exp per unit id, keyed by the id alone, so a building and a unit with the
		/// same id share one entry.
		/// </summary>
		private static Dictionary<UnitIDEnum,int[] > BaseUnitExpByLvDIC = new Dictionary<UnitIDEnum, int[]>();
		
		/// <summary>
		/// Returns the highest level whose cumulative exp the mighty strictly exceeds, with 1 as
		/// the floor. With cumulative exps [0,100,250], mighty 150 passes 0 and 100, stops at 250
		/// and gives 2. Mighty 0 fails at index 0 and stays 1. Mighty 300 passes all three and
		/// gives 3.
		/// </summary>
		public static int GetMapLevel( int mighty)
		{
			int[] UserLvExps = GetUserLvExps();
			int currMapLv = 1 ;

			for(int i = 0 ; i < UserLvExps.Length;i++)
			{
				if(  mighty > UserLvExps[i])
				{
					currMapLv = i + 1;
				}else
				{
					break;
				}
			}
			return currMapLv;
		}

		/// <summary>
		/// Create returns null when no map tier covers the mighty, so Lv is only set on a real
		/// result.
		/// </summary>
		public static MiniLVResultConfig CreateMiniLevel( int mighty , int seed , int level)
		{
			var mlType = Create(mighty,seed);
			if (mlType != null)
				mlType.Lv = level;
			return mlType;
		}

		/// <summary>
		/// The map, mighty and seed come from the special-data row at index instead of being drawn
		/// at random.
		/// </summary>
		public static MiniLVResultConfig CreateMiniLevelByIndex( int index , int level)
		{
			var mlType = CreateByIndex(index);
			mlType.Lv = level;
			return mlType;
		}

		private static MiniLVResultConfig CreateByIndex( int index )
		{
			RandomPVESpecialDataData randomPVESpecialData = RandomPVESpecialDataData.Get(index);
			PseudoRandom.seed = randomPVESpecialData.Seed;
			RandomPVELevelData data = GetMapConfig(randomPVESpecialData.MapId);
			
			MiniLevelCfg = new MiniLVResultConfig();
			MiniLevelCfg.MapID = data.MapID;
			MiniLevelCfg.MapName = data.MapName;
			MiniLevelCfg.Mighty = randomPVESpecialData.Mighty;
			MiniLevelCfg.Seed = randomPVESpecialData.Seed;
	
			return MiniLevelCfg;
		}

		private static MiniLVResultConfig Create(int Mighty , int seed)
		{
	
			// Seeding before RandomMap ties the map pick to this seed.
			PseudoRandom.seed = seed;

			if (MightyArray == null)
				MightyArray = CreateMightyArrayForPVEMapData();//从PVEMapData表中的查找Mighty值(升序由小到大)
			
			// Array.BinarySearch gives the index of a match, or the complement of the insertion
			// point. With MightyArray [50,100,200]: 100 gives 1; 120 gives ~2, which becomes 2
			// (the 200 tier); 250 gives 3, which is past the end, so the result is -1.
			int MightyIndex = GetMightyIndexFromMightyArray( Mighty , MightyArray);//获取大于战力值的序列里面最小的那个，比如给出100，可能找到101.那么就返回101的Index，在MightyArray就应该返回5（从0开始）。
			if(MightyIndex < 0)
			{
				UIAlert.ShowTip("配表错误", string.Format("MiniLevelGen:战力值过小({0})，找不到对应的等级", Mighty.ToString()));
				return null;
			}
			
			// RandomMap draws from the Maps list of this single tier only.
			var mapName = RandomMap( MightyIndex );//随机获取从该Mighty开始的所有Mighty值里面每个Mighty对应的PVEMapData里面的Maps（是一个数组字段）里面随机一个
			var mapConfig = GetMapConfig( mapName );
		
			MiniLevelCfg = new MiniLVResultConfig();
			MiniLevelCfg.MapID = mapConfig.MapID;
			MiniLevelCfg.MapName = mapConfig.MapName;
			MiniLevelCfg.Mighty = Mighty;
			MiniLevelCfg.Seed = seed;
			
			return MiniLevelCfg;
		}
		/// <summary>
		/// Editor variant: keeps only the chosen tier's maps whose MapName equals GenCfg.m_MapName
		/// and picks one with PseudoRandom at its current seed; Seed and Lv are not set on the
		/// result. reload forces MightyArray to be rebuilt from the table.
		/// </summary>
		public static MiniLVResultConfig GenConfigInEditor(int Mighty, MiniLvGenCfg GenCfg,bool reload=false)
		{
			if(GenCfg==null)
				return null;
			if (MightyArray == null || reload == true)
				MightyArray = CreateMightyArrayForPVEMapData();//从PVEMapData表中的查找Mighty值(升序由小到大)
			
			int MightyIndex = GetMightyIndexFromMightyArray( Mighty , MightyArray);//获取大于战力值的序列里面最小的那个，比如给出100，可能找到101.那么就返回101的Index，在MightyArray就应该返回5（从0开始）。
			if(MightyIndex < 0)
			{
				UniLog.LogError("MiniLevelGen:Given Mighty too small than every Mighty in PVEMapData 2");
				return null;
			}
			
			UniLog.Log("MiniLevelGen: MightyIndex in PVEMapData is "+MightyIndex);
			
			string [] mapArr = GetPVELevelDataByContainMapInMighty( MightyIndex, GenCfg.m_MapName );
			string resultStr = "MapIDs can use are : [";
			for(int i=0;i<mapArr.Length;i++)
			{
				resultStr += mapArr[i] + ",";
			}
			UniLog.Log(resultStr + "]");
			
			if (mapArr.Length <= 0)//无满足条件项，则直接返回
			{
				UniLog.LogError("MiniLevelGen: Could not Get PVELevelData in ContainMap by Mighty");
				return null;	
			}
			
			int randomIndex = PseudoRandom.Next(mapArr.Length);
			UniLog.Log("MiniLevelGen:Current MapID is :["+mapArr[randomIndex]+"]");
			var mapConfig = GetMapConfig( mapArr[randomIndex] );
			
			if(mapConfig == null)
			{
				UniLog.LogError("配表错误MiniLevelGen:战力值与地图不匹配.");
				return null;
			}
			MiniLevelCfg = new MiniLVResultConfig();
			MiniLevelCfg.MapID = mapConfig.MapID;
			MiniLevelCfg.MapName = mapConfig.MapName;
			MiniLevelCfg.Mighty = Mighty;
			return MiniLevelCfg;
		}

		/// <summary>
		/// Per-level BaseCup with 0 at index 0; reads user levels 1..Count by number, one per
		/// level.
		/// </summary>
		private static int[] GetBaseCups()
		{
			if(BaseCup == null)
			{
				var allLv = valriren.UserLevelData.GetAll(false).Count;
				BaseCup = new int[allLv+1];
				BaseCup[0] = 0;
				for(var i=1; i <= allLv; i++)
				{
					BaseCup[i] = valriren.UserLevelData.Get(i).BaseCup;
				}
			}
			return BaseCup;
		}
		/// <summary>
		/// Example: level Exp values of 100 and 150 produce [0,100,250].
		/// </summary>
		private static int[] GetUserLvExps()
		{
			if(UserLvExp == null)
			{
				var allLv = valriren.UserLevelData.GetAll(false).Count;
				UserLvExp = new int[allLv+1];
				UserLvExp[0] = 0;
				for(var i=1; i <= allLv; i++)
				{
					UserLvExp[i] = valriren.UserLevelData.Get(i).Exp + UserLvExp[i-1];
				}
			}
			return UserLvExp;
		}

		/// <summary>
		/// A cached array is returned whatever MiniType is passed. Otherwise the max level comes
		/// from the building or the unit table, and entry i sums the Exp of levels 1..i.
		/// </summary>
		private static int[] GetUnitExpByLvArrayAndCache(UnitIDEnum id, MniLVUnitType MiniType )
		{
			Dictionary<UnitIDEnum,int[]> dic = BaseUnitExpByLvDIC;
			// The field initializer already creates the dictionary, so this branch only runs if
			// the static was set to null.
			if( dic == null)
			{
				dic = new Dictionary<UnitIDEnum, int[]>();
				BaseUnitExpByLvDIC = dic;
			}else if ( dic.Count > 0 && dic.ContainsKey( id ) )
			{
				return dic [ id ];
			}

			int unitLevel = 0 ;

			if ( MiniType == MniLVUnitType.EN_Building )
			{
				unitLevel = BuildingDefLevelData.Get(id).MaxLevel;
			}else
			{
				unitLevel = UnitLevelData.Get(id).MaxLevel;
			}

			int[] unitExp = new int[ unitLevel + 1];
			dic [ id ] = unitExp;
			unitExp[ 0 ] = 0;
			if ( MiniType == MniLVUnitType.EN_Building )
			{
				for( var i = 1; i<= unitLevel ; i++)
				{
					var curUnitLevelData = valriren.BuildingDefLevelData.Get(id,i);
					unitExp[i] = curUnitLevelData.Exp + unitExp[i-1];
				}
			}else
			{
				for( var i = 1; i<= unitLevel ; i++) 
				{
					var curUnitLevelData = valriren.UnitLevelData.Get(id,i);
					unitExp[i] = curUnitLevelData.Exp + unitExp[i-1];
				}
			}

			return unitExp;
		}


		/// <summary>
		/// Finds the first level whose cumulative exp is at least exp. With [0,100,250]: exp 100
		/// gives level 1 and remindexp 0; exp 150 gives level 2 and remindexp -100; exp 300 returns
		/// -1 and leaves remindexp unchanged.
		/// </summary>
		private static int FindBaseUnitLvByExp(MniLVUnitType _MiniType, UnitIDEnum id , int exp , ref int remindexp)
		{
			int[] unitExp = GetUnitExpByLvArrayAndCache( id , _MiniType );
			int foundIndex = Array.BinarySearch(unitExp,exp);
			if(foundIndex < 0) {
				foundIndex = ~foundIndex;//这个是当cupKeys中找不到cup的时候的序列
				if(foundIndex >= unitExp.Length)
					return -1;
			}
			remindexp = exp - unitExp[foundIndex];
			return foundIndex;
		}
		
		/// <summary>
		/// MightyArrTem is the same array as MightyArr, so the sort orders MightyArr in place,
		/// which the binary searches depend on.
		/// </summary>
		private static int [] CreateMightyArrayForPVEMapData()
		{
			Dictionary<string, RandomPVEMapData> RandomPVEMapDataDict = RandomPVEMapData.GetAll(false);
			int [] MightyArr = new int[ RandomPVEMapDataDict.Keys.Count];
			int i = 0 ;
			foreach (var item in RandomPVEMapDataDict.Values) 
			{
				MightyArr[i] = item.Mighty;
				i++;
			}
			
			int[] MightyArrTem = MightyArr;
			Array.Sort(MightyArrTem,delegate(int x, int y){
				return x.CompareTo(y);
			});
			return MightyArr;
		}


		
		/// <summary>
		/// Index of the smallest entry greater than or equal to _Mighty, or -1 when _Mighty is
		/// above the last entry; _MightyArray must be sorted ascending.
		/// </summary>
		private static int GetMightyIndexFromMightyArray( int _Mighty , int[] _MightyArray)
		{
			int foundIndex = Array.BinarySearch(_MightyArray,_Mighty);
			if(foundIndex < 0) {
				foundIndex = ~foundIndex;//这个是当cupKeys中找不到cup的时候的序列
				if(foundIndex >= _MightyArray.Length)
					return -1;
			}
			return foundIndex;
		}
		
		/// <summary>
		/// Looks up the tier by its Mighty value and keeps the map ids whose level data has MapName
		/// equal to currName; the result can be empty.
		/// </summary>
		private static string[] GetPVELevelDataByContainMapInMighty( int _MightyIndex ,string currName )
		{
			var fc = RandomPVEMapData.Get(MightyArray[_MightyIndex]);
			var l = new List<string> ();
			for (int i= 0 ; i < fc.Maps.Length; i ++) {
				RandomPVELevelData m = GetMapConfig(fc.Maps[i]);
				if( m.MapName == currName){
						l.Add(fc.Maps[i]) ;
				   }
				
			}
			
			return l.ToArray();
		}
		
		/// <summary>
		/// Needs MightyArray to be built; which Maps entry is chosen depends on the current
		/// PseudoRandom state.
		/// </summary>
		private static string RandomMap( int _MightyIndex )
		{
			RandomPVEMapData fc = RandomPVEMapData.Get(MightyArray[ _MightyIndex ] );
			int room_i = PseudoRandom.Next (fc.Maps.Length);
			
			
			return fc.Maps [room_i];
			
		}
		
		private static RandomPVELevelData GetMapConfig(string MapID)
		{
			RandomPVELevelData o = RandomPVELevelData.Get(MapID);
			return o;
		}

		/// <summary>
		/// Defense takes a random percentage of _Mighty. Buildings are placed near the resource
		/// center by weighted draws and levelled up while their share lasts. The rest, plus any
		/// unspent defense power, buys unit teams. A short range array only shows a tip and does
		/// not stop the method. The position arrays in _GenCfg are sorted in place, and center and
		/// value are written on them.
		/// </summary>
		public static MiniLVResultConfig RandomPVEMiniLevelCfg( int _Mighty, int _Seed, RandomPVELevelData data , MiniLvGenCfg _GenCfg )
		{

			if ( _GenCfg.m_perDefBpRangeRate.Length < 2 )
			{
				UIAlert.ShowTip( "配表错误，请策划尽快修复！", "MiniLevelGen:per DefBuilding Mighty RangeRate need to set 2 valid values." );
			}
			
			if ( _GenCfg.m_defPowerRange.Length < 2 )
			{
				UIAlert.ShowTip( "配表错误，请策划尽快修复！", "MiniLevelGen:Total DefBuilding Mighty Range need to set 2 valid values." );
			}

			MiniLVResultConfig MiniLevelCfg = new MiniLVResultConfig();
			MiniLevelCfg.MapID = data.MapID;
			MiniLevelCfg.MapName = data.MapName;

			// Index of the first cumulative user exp at or above _Mighty, or -1 above the table:
			// with [0,100,250], 150 gives 2 and 0 gives 0.
			MiniLevelCfg.Lv = GetMightyIndexFromMightyArray( _Mighty , GetUserLvExps() );

			// Reseeded after the table lookups, so every draw that follows in this method comes
			// from _Seed.
			PseudoRandom.seed = _Seed;
			int resC = PseudoRandom.Next(_GenCfg.m_PosSet.ResCtrs.Length);
			MiniLevelCfg.ResCenter = new MiniLVUnitConfig(MniLVUnitType.EN_ResCenter, data.ResourceID , data.ResourceLevel, _GenCfg.m_PosSet.ResCtrs[resC]);
			
			// Defense share in percent: a draw of 35 with _Mighty 1000 gives powerDef 350.
			int mightyDef = PseudoRandom.Next( _GenCfg.m_defPowerRange[0] , _GenCfg.m_defPowerRange[1]);
			float powerDef = mightyDef * _Mighty / 100f;

			var bps = _GenCfg.m_PosSet.DefBuildings;
			foreach(var item in bps)
			{
				item.center = MiniLevelCfg.ResCenter.posCfg.pos;
			}
			// Nearest to the resource center first; every slot's center is that same point, so
			// comparing both against m.center is consistent.
			Array.Sort(bps, delegate(MiniLVPosConfig m, MiniLVPosConfig n) {
				float mvalue = Util2D.SqrDistance2DLogic(  m.pos,  m.center);
				float nvalue = Util2D.SqrDistance2DLogic(  n.pos,  m.center);
				return mvalue.CompareTo(nvalue);
			});
			bool[] BUflags = new bool[bps.Length];
			int sum = 0;	
			// Weights grow toward the nearest slot. The last slot's key is 10, each step inward
			// adds 5, and value holds the running sum from the end. For 3 slots the keys are 20,
			// 15 and 10, the values 45, 25 and 10, and sum is 45.
			for( int i = bps.Length -1; i >= 0;i--)
			{
				int key = 10 + (bps.Length -1 )*5 -5*i;
				sum += key;
				bps[i].value = sum;
				BUflags[i] = false;
			}
			
			int BuildingNum = PseudoRandom.Next(data.BuildingMin,data.BuildingMax);
			
			// Each building needs its own slot, and the rejection loop below only ends while a
			// free slot remains.
			if(BuildingNum > bps.Length)
			{
				UniLog.LogError("MiniLevelGen:Building Number out of the Building Pos Number Range!,");
				return null;
			}
			
			var Buildings = new List<MiniLVUnitConfig>();
			
			float remindDPower = powerDef;
			
			// Average budget per building; each building then gets a random percentage of it.
			float perBuildingPower = powerDef * 1.0f / BuildingNum;//需要摆放的建筑物需要的战力值量
			
			var tempBPIndex = new List<int>();
			
			// Stops early if the remaining defense power reaches exactly 0.
			for(int k = 0 ; k < BuildingNum && remindDPower != 0; k++)//摆放建筑物
			{
				int perBRangeRate = PseudoRandom.Next( _GenCfg.m_perDefBpRangeRate[0] , _GenCfg.m_perDefBpRangeRate[1]);

				float perBPower = perBRangeRate * 1.0f / 100 * perBuildingPower;
			
				if( perBPower > remindDPower)  perBPower = remindDPower;
				
				//建筑Id
				var  t_id = 0;
				UnitIDEnum bp = UnitIDEnum.None;
				// Required buildings come first, each index drawn once by rejection. After all are
				// used, picks come from data.Buildings, and repeats are allowed.
				if(tempBPIndex.Count < data.BuildingsRequired.Length)
				{
					while(true)
					{
						t_id = PseudoRandom.Next(data.BuildingsRequired.Length);
						if(!tempBPIndex.Contains(t_id))
						{
							tempBPIndex.Add(t_id);
							break;
						}
					}
					bp = data.BuildingsRequired[t_id];
				}
				else
				{
					t_id = PseudoRandom.Next(data.Buildings.Length);
					bp = data.Buildings[t_id];
				}
				
				// The cost of levels 1..BuildingLevel is taken from this building's share before
				// any upgrade.
				int lv = data.BuildingLevel;//从1级开始，首先初始扣掉1级建筑的战力值
				
				int exp = 0;
				for( int i = 1;i <=  lv;i++)
					exp+= valriren.BuildingDefLevelData.Get(bp,i).Exp;
				perBPower -= exp;
				
				//开始升级，建筑物扣战力。
				if(perBPower > 0)
				{
					remindDPower -= exp;
					
					//开始升级
					for(int j = lv + 1, max = valriren.BuildingDefLevelData.Get( bp).MaxLevel; j < max ; j++)
					{
						var eLevelData = valriren.BuildingDefLevelData.Get(bp,j);
						if(perBPower >= eLevelData.Exp)
						{
							perBPower -= eLevelData.Exp;
							remindDPower -= eLevelData.Exp;
							lv = j;
						}
						else
						{
							break;
						}
					}
				}
				else//回退战力
				{ 	
					// Here perBPower is zero or negative, so subtracting it raises the remaining
					// power: a share of 80 against a base cost of 100 adds 20. The building is
					// still placed at BuildingLevel.
					remindDPower -= perBPower;
					//没升级就没升级吧，直接赋值1或者下个程序随机吧，让他不折腾搞出1级的，我们这边就需要配好表
				}
				
				//随机产生分配点
				int ri;
				int pos;
				// With values 45, 25 and 10: ri 0–9 lands on slot 2, 10–24 on slot 1 and 25–44 on
				// slot 0. A taken slot forces another draw.
				while(true)
				{
					ri = PseudoRandom.Next(sum);
					
					pos = bps.Length - 1;
					for(;pos >=0; pos-- )
					{
						if(bps[pos].value > ri) break;
					}
					
					if(!BUflags[pos])
					{
						BUflags[pos] = true;
						break;
					}
				}
				
				MiniLVPosConfig bpc = bps[pos];
				
				Buildings.Add(new MiniLVUnitConfig(MniLVUnitType.EN_Building , bp , lv , bpc ));
			}

			MiniLevelCfg.Buildings = Buildings.ToArray();
			Buildings.Clear();


			// Defense power left unspent carries over to the AI units.
			float powerAI = _Mighty - powerDef + remindDPower;//AI战力值
            
			var tps = _GenCfg.m_PosSet.UnitTeamPoints;
			foreach(var item in tps)
			{
				item.center = MiniLevelCfg.ResCenter.posCfg.pos;
			}
			Array.Sort(tps, delegate(MiniLVPosConfig m, MiniLVPosConfig n) {
				float mvalue = Util2D.SqrDistance2DLogic(  m.pos,  m.center);
				float nvalue = Util2D.SqrDistance2DLogic(  n.pos,  m.center);
				return mvalue.CompareTo(nvalue);
			});
			BUflags = new bool[tps.Length];
			sum = 0;	
			// Same distance weighting as the building slots.
			for( int i = tps.Length -1; i >= 0;i--)
			{
				int key = 10 + (tps.Length -1 )*5 -5*i;
				sum += key;
				tps[i].value = sum;
				BUflags[i] = false;
			}

			var Teams = new List<MiniLVTeamConfig>();
			// Team capacity comes from the Morrison leader's population at data.TeamLeaderLevel.
			int maxPopulation = valriren.TeamLeaderLevelData.Get(TeamLeaderID.Morrison,data.TeamLeaderLevel).Population;

			var posindex = 0;

			// Reuses the cleared Buildings list as the per-team buffer; MiniLevelCfg.Buildings
			// already holds its own array.
			var unit_cfg = 	Buildings;
			tempBPIndex.Clear();

			// Unit cost is the summed Exp of levels 1..UnitsLevel. Keys are +id for required units
			// and -id for general units, so one id can appear in both lists; a repeated id within
			// one list makes Add throw.
			var select_unit_temp = new Dictionary<int ,int >();
			var minUD = int.MaxValue;
			for( int i = 0 ;i < data.UnitsRequred.Length ; i ++)
			{
				int powerValue  = 0;
				for(var level = 1; level <= data.UnitsLevel; level ++)
				{
					powerValue += valriren.UnitLevelData.Get(data.UnitsRequred[i],level).Exp;
				}
				if(powerValue < minUD)
				{
					minUD = powerValue;
				}
				select_unit_temp.Add((int)data.UnitsRequred[i],powerValue);
			}

			// maxUD ends up as the cheapest cost among data.Units and is the threshold for
			// starting another general team.
			var maxUD = int.MaxValue;
			for(int i = 0 ; i < data.Units.Length ; i++)
			{
				int powerValue  = 0;
				for(var level = 1; level <= data.UnitsLevel; level ++)
				{
					powerValue += valriren.UnitLevelData.Get(data.Units[i],level).Exp;
				}
				if(powerValue < maxUD)
				{
					maxUD = powerValue;
				}
				select_unit_temp.Add(-(int)data.Units[i],powerValue);
			}
			// One team per pass, bounded by the number of team points; a pass that hits continue
			// does not advance posindex.
			while(posindex < tps.Length)
			{
				unit_cfg.Clear();

				int findIndex = 0;
				UnitIDEnum cur_unit = UnitIDEnum.None;
				int cur_unit_powervalue = 0;
				bool lastTeam = false;

				// A required index is marked used before the affordability check, so an
				// unaffordable required unit is skipped for good.
				if(tempBPIndex.Count < data.UnitsRequred.Length)
				{
					while(true)
					{
						findIndex = PseudoRandom.Next(data.UnitsRequred.Length);
						if(!tempBPIndex.Contains(findIndex))
						{
							tempBPIndex.Add(findIndex);
							break;
						}
					}
					cur_unit = data.UnitsRequred[findIndex];
					cur_unit_powervalue = select_unit_temp[(int)cur_unit];

					if(powerAI < cur_unit_powervalue)
					{
						continue;
					}
				}
				else
				{
					if( powerAI < maxUD)
					{//不能够再生成支军队（每个队长满员）了
						break;
					}
					findIndex = PseudoRandom.Next(data.Units.Length);
					cur_unit = data.Units[findIndex];
					cur_unit_powervalue = select_unit_temp[-(int)cur_unit];

					// An unaffordable general pick simply redraws on the next pass.
					if(powerAI < cur_unit_powervalue)
					{
						continue;
					}
				}

				int pos;
				// Unlike buildings, a slot is flagged only when a unit is added, so an empty team
				// leaves its point free. Flagged points never outnumber posindex, so a free point
				// always exists here.
				while(true)
				{
					int ri = PseudoRandom.Next(sum);
					
					pos = tps.Length - 1;
					for(;pos >=0; pos-- )
					{
						if(tps[pos].value > ri) break;
					}
					if(!BUflags[pos])
					{
						break;
					}
				}
				
				int unit_num = 0;
				int powerPerUnit = valriren.UnitData.Get(cur_unit).Population;
				// Integer division: population 20 at 3 per unit gives 6 members.
				int perTeamMemberNum = maxPopulation / powerPerUnit;
				while(unit_num < perTeamMemberNum)
				{
					if(powerAI >= cur_unit_powervalue)
					{
						powerAI -= cur_unit_powervalue;
						BUflags[pos] = true;
						unit_cfg.Add(new MiniLVUnitConfig(MniLVUnitType.EN_Unit, cur_unit , data.UnitsLevel, tps[pos] ));
					}
					else if ( powerAI < maxUD )
					{
						int tempCoefficient = (int)(powerAI * 100f/ maxUD);
						
						if( PseudoRandom.Next(100) <= tempCoefficient)
						{
							BUflags[pos] = true;
							unit_cfg.Add(new MiniLVUnitConfig(MniLVUnitType.EN_Unit, cur_unit , data.UnitsLevel, tps[pos] ));
							
						}

						lastTeam = true;
					}

					unit_num++;
				}//意思是循环多次，组成一个Team

				// Teams can be empty; ToArray copies the buffer before the next pass clears it.
				Teams.Add(new MiniLVTeamConfig(unit_cfg.ToArray()));
				posindex ++;
				if(lastTeam)
				{
					break;
				}
			}

			MiniLevelCfg.Teams = Teams.ToArray();
			return MiniLevelCfg;
		
		}
		/// <summary>
		/// Forces the next Create to rebuild MightyArray.
		/// </summary>
		private static void Clear()
		{
			MightyArray = null;
		}
	}

	public class MiniLVUnitConfig
	{
		public MniLVUnitType Type ;
		public UnitIDEnum ID ;
		public int lv;
		public MiniLVPosConfig posCfg;
		/// <summary>
		/// Copies only GO_ID and pos from the slot, so later changes to the generator's slot
		/// objects do not reach the result.
		/// </summary>
		public MiniLVUnitConfig(MniLVUnitType _Type, UnitIDEnum _ID ,int _lv, MiniLVPosConfig _pos)
		{
			Type = _Type;
			ID = _ID;
			lv = _lv;
			posCfg = new MiniLVPosConfig ( _pos );
		}
	}
	
	public class MiniLVTeamConfig
	{
		public MiniLVUnitConfig[] UnitList;
		public MiniLVTeamConfig(int size)
		{
			UnitList = new MiniLVUnitConfig[size];
		}
		/// <summary>
		/// Keeps the given array by reference.
		/// </summary>
		public MiniLVTeamConfig( MiniLVUnitConfig[] _UnitList)
		{
			UnitList = _UnitList;
		}
	}
	
	public class MiniLVResultConfig
	{
		public int Lv ;
		public string MapID;
		public string MapName;
		public MiniLVUnitConfig ResCenter;
		public MiniLVUnitConfig[] Buildings;
		public MiniLVTeamConfig[] Teams;
		public int Mighty;
		public int Seed;

	}

}
