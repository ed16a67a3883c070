/*
 * Creates unit instances from prefabs at a set point or a random point near this object, and keeps
 * population limits. There are two modes. With usePlayerMaxPopulation, this component adds
 * m_maxPopulation to its owner's population cap while it is enabled, and the owner's totals decide
 * capacity. Without it, the component counts the units it spawned in currentPopulation against its
 * own cap. Each spawn path runs some of the reachability, capacity, gold and permission checks
 * before InstantiateUnit takes a copy from the pool. In the local mode each spawned unit's events
 * are then watched, so death, destruction or an owner change frees its population.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using AstarClass = AstarPath;
using UE=UnityEngine;


namespace valriren
{
	public class SpawnUnitComponent : BaseUnitComponent
	{
        /// <summary>
        /// In player mode this is the amount added to the owner's cap; in local mode it is the cap
        /// on currentPopulation.
        /// </summary>
        [SerializeField]
        protected int m_maxPopulation;
        /// <summary>
        /// Sum of the population values of tracked spawned units. It changes only when
        /// usePlayerMaxPopulation is false, and CleanUp and Initialize reset it to 0.
        /// </summary>
        public int currentPopulation;
        public bool usePlayerMaxPopulation = true;
        public float range = 80f;
        public Transform spawnPointTransform;
        public Vector3 spawnPosition
        {
            get
            {
                return (spawnPointTransform != null) ? spawnPointTransform.position : transform.position;
            }
        }
        public int maxPopulation
        {
            get { return this.m_maxPopulation; }
            // The old contribution must be removed while m_maxPopulation still holds the old
            // value. Changing 10 to 15 removes 10 and then adds 15, so the player's cap rises by
            // 5.
            set
            {
                this.RemovePlayerPopulation();
                this.m_maxPopulation = value;
                this.AddPlayerPopulation(playerOwner);
            }
        }
        public Vector3 spawnPositionRandom
        {
            get
            {
                // Takes a point within range of spawnPosition and then forces z to this object's
                // z, so only x and y vary. With range 80 each of those stays within 80 of the
                // spawn point.
                Vector3 randomPos = PseudoRandom.insideUnitSphere * range + spawnPosition;
                randomPos.z = transform.position.z;
                return randomPos;
            }
        }
        /// <summary>
        /// True when adding n would pass the cap. For example, player current 18, max 20 and n=3
        /// gives 21&gt;20, so the cap is reached. In player mode with no owner this is always
        /// false.
        /// </summary>
        public bool isMaxPopulation(int n)
        {
            if (usePlayerMaxPopulation)
            {
                return playerOwner ? (playerOwner.currentPopulation + n > playerOwner.maxPopulation) : false;
            }
            else
            {
                return (currentPopulation + n > maxPopulation);
            }
        }
        /// <summary>
        /// Units this component is subscribed to; entries leave through OnUnitEventCallback or
        /// CleanUp.
        /// </summary>
        protected List<BaseUnit> spawnUnits = new List<BaseUnit>();
        /// <summary>
        /// The player that now holds this component's cap contribution; null means no contribution
        /// is applied anywhere.
        /// </summary>
        protected Player populationSupplyPlayer;

        protected override void OnEnable()
        {
            base.OnEnable();
            this.AddPlayerPopulation(playerOwner);
        }
        protected override void OnDisable()
        {
            this.RemovePlayerPopulation();
        }
        /// <summary>
        /// Moves the cap contribution to the new owner and drops tracking of units spawned under
        /// the old one.
        /// </summary>
        protected override void OnPlayerOwnerChange()
        {
            this.RemovePlayerPopulation();
            this.AddPlayerPopulation(playerOwner);
            this.CleanUp();
        }
        protected void AddPlayerPopulation(Player p)
        {
            if (this.usePlayerMaxPopulation && p != null)
            {
                // Removing first means repeated calls never add the contribution twice.
                this.RemovePlayerPopulation();
                p.AddMaxPopulation(this.m_maxPopulation);
                this.populationSupplyPlayer = p;
            }
        }
        protected void RemovePlayerPopulation()
        {
            if (null != this.populationSupplyPlayer)
            {
                this.populationSupplyPlayer.RemoveMaxPopulation(this.m_maxPopulation);
                this.populationSupplyPlayer = null;
            }
        }
        //==================================================================
        protected bool CheckPositionAvailable(Vector3 spawnPos)
        {
            // Returns false when no rhombus graph exists. Otherwise it tests whether the point is
            // reachable from this object's own position.
            RhombusGridGraph gr = AstarUtil.GetRhomGraph();
            if (gr == null)
                return false;
            return gr.isReachable(transform.position, spawnPos);
        }
        protected bool CheckPlayer(Unit unitPrefab)
        {
            // With no owner, every prefab may be created.
            return playerOwner ? playerOwner.IsUnitCanCreate(unitPrefab) : true;
        }
        protected bool CheckCapacity(Unit u)
        {
            if (u == null)
            {
                return false;
            }
            return !this.isMaxPopulation(UnitManager.GetUnitPopulation(u.unitID));
        }
        protected bool CheckGold(Unit u, string playerTag)
        {
            if (u == null)
            {
                return false;
            }

            // Gold is read from the player matching the unit's tag, not from playerOwner.
            Player p = PlayerManager.GetPlayer(playerTag);
            if (p == null)
            {
                return false;
            }

            return p.gold >= u.goldCost;
        }
        //==================================================================

        public GameObject SpawnUnitWithTag(Vector3 spawnPos, Unit unitPrefab, string unitTag, bool useCapacity, bool useGold)
        {
            if (unitPrefab == null)
            {
                return null;
            }

            // An unreachable position only logs a warning, and the spawn continues.
            if (!CheckPositionAvailable(spawnPos))
            {
                UniLog.LogWarning(String.Format("Object {0} Spawn Unit at An Unavailable Position", name));
            }

            if (useCapacity)
            {
                if (!CheckCapacity(unitPrefab))
                {
                    return null;
                }
            }

            if (useGold)
            {
                if (!CheckGold(unitPrefab, unitTag))
                {
                    return null;
                }
            }

            // Gold is only checked before the copy is made. It is charged after instantiation
            // succeeds, so a failed instantiation costs nothing.
            Unit unit = InstantiateUnit(unitPrefab, spawnPos, unitTag);
            if (unit == null)
            {
                return null;
            }

            if (useGold)
            {
                // This lookup returns the same player that CheckGold already found to be non-null.
                Player p = PlayerManager.GetPlayer(unitTag);
                p.CostGold(unit.goldCost);
            }
            // Units are tracked here only in local-cap mode; in player mode the player keeps the
            // count.
            if (!usePlayerMaxPopulation && unit != null)
            {
                unit.UnitEventCallback += this.OnUnitEventCallback;
                this.currentPopulation += UnitManager.GetUnitPopulation(unit.unitID);
                this.spawnUnits.Add(unit);
            }

            return unit ? unit.gameObject : null;
        }

        public valriren.Unit SpawnUnit(UnitIDEnum unitID)
        {
            // Uses a random position, with costs and permission checks applied.
            GameObject spawnUnit = this.SpawnUnit(this.spawnPositionRandom, PrefabsManager.GetPrefab(unitID) as Unit, false);
            return spawnUnit ? (UnitManager.GetUnit(spawnUnit) as Unit) : null;
        }

        public GameObject SpawnUnit(Vector3 spawnPos, Unit unitPrefab, bool noCost, int level = 1)
        {
            if (unitPrefab == null)
            {
                return null;
            }
            int diff = UnitManager.GetUnitPopulation(unitPrefab.unitID);
            
            // The cap check runs even when noCost is true.
            if (this.isMaxPopulation(diff))
            {
                return null;
            }

            if (!unitPrefab.isFlyUnit && !CheckPositionAvailable(spawnPos))
            {
            }

            if (!noCost)
            {
                if (!CheckPlayer(unitPrefab))
                {
                    return null;
                }
            }

            // Uses this component's own tag, unlike the SpawnUnitWithTag paths.
            Unit unit = InstantiateUnit(unitPrefab, spawnPos, tag);
            unit.level = level;
            // The owner is notified only for paid spawns.
            if (!noCost && (bool)playerOwner)
            {
                playerOwner.OnUnitCreate(unit);
            }
            if (!usePlayerMaxPopulation && unit != null)
            {
                unit.UnitEventCallback += this.OnUnitEventCallback;
                currentPopulation += UnitManager.GetUnitPopulation(unit.unitID);
                spawnUnits.Add(unit);
            }
            return unit ? unit.gameObject : null;
        }

        public GameObject SpawnUnitAtRandomPos(Unit unitPrefab, bool noCost)
        {
            if (unitPrefab == null)
            {
                UI_LabelTipManager.ShowInnerError("unitPrefab null");
                return null;
            }

            // This early check skips free spawns and uses the prefab's population field. SpawnUnit
            // repeats the check with the UnitManager value, so a free spawn can still be refused
            // there.
            if (!noCost &&
                this.isMaxPopulation(unitPrefab.population))
            {
                UI_LabelTipManager.ShowError("Capacity Limit");
                return null;
            }

            // Tries up to 100 random points. A flying unit takes the first one, because it skips
            // the reachability test.
            for (int i = 0, max = 100; i < max; i++)
            {
                Vector3 spawnPos = this.spawnPositionRandom;
                if (unitPrefab.isFlyUnit || CheckPositionAvailable(spawnPos))
                {
                    return SpawnUnit(spawnPos, unitPrefab, noCost);
                }
            }
            UE.MonoBehaviour.print("SpawnUnitAtRandomPos Try Count Full,Can't Find Available Position For New Unit");
            // After 100 failures the unit falls back to the fixed spawn point without checking it.
            Vector3 newPos = this.spawnPosition;
            return SpawnUnit(newPos, unitPrefab, noCost);
        }
        public void SpawnUnitsWithTagAtRandomPos(Unit unitPrefab, int number, string unitTag)
        {
            this.SpawnUnitsWithTagAtRandomPos(unitPrefab, number, unitTag, false, false);
        }
        public GameObject SpawnUnitWithTagAtRandomPos(Unit unitPrefab, string unitTag, bool useCapacity, bool useGold)
        {
            if (unitPrefab == null)
            {
                return null;
            }
            else
            {
                return SpawnUnitWithTag(this.spawnPositionRandom, unitPrefab, unitTag, useCapacity, useGold);
            }
        }
        public void SpawnUnitsWithTagAtRandomPos(Unit unitPrefab, int number, string unitTag, bool useCapacity, bool useGold)
        {
            if (number <= 0 || unitPrefab == null)
            {
                return;
            }
            for (int i = 0; i < number; i++)
            {
                SpawnUnitWithTag(spawnPositionRandom, unitPrefab, unitTag, useCapacity, useGold);
            }
        }
        public void SpawnUnitsWithTagAtRandomPos(Unit unitPrefab, int number, string unitTag, bool useCapacity, bool useGold, List<GameObject> result)
        {
            if (number <= 0 || unitPrefab == null || result == null)
            {
                return;
            }
            for (int i = 0; i < number; i++)
            {
                // A failed spawn still adds a null entry, so result holds one entry per attempt.
                result.Add(SpawnUnitWithTag(spawnPositionRandom, unitPrefab, unitTag, useCapacity, useGold));
            }
        }
        public void SpawnUnitAtRandomPos(Unit unitPrefab, int number, bool noCost)
        {
            if (number <= 0 || unitPrefab == null)
            {
                return;
            }
            // The collected list is never returned; only the spawn side effects remain.
            var list = new List<GameObject>();
            for (int i = 0; i < number; i++)
            {
                list.Add(SpawnUnitAtRandomPos(unitPrefab, noCost));
            }
        }
        public void SpawnUnitsAtRandomPos(Unit unitPrefab, int number, bool noCost, ref List<GameObject> result)
        {
            if (number <= 0 || unitPrefab == null)
            {
                return;
            }

            for (int i = 0; i < number; i++)
            {
                result.Add(SpawnUnitAtRandomPos(unitPrefab, noCost));
            }
        }


        private Unit InstantiateUnit(Unit prefab, Vector3 spawnPos, string unitTag)
        {
            if (prefab == null)
            {
                return null;
            }

            // The prefab's GameObject tag is set to unitTag only for the pool call and is restored
            // right after, so the prefab stays unchanged for later spawns.
            String tag = prefab.gameObject.tag;
            prefab.gameObject.tag = unitTag;
            GameObject unitGO = PoolUtil.InstantiateWithPool(prefab.gameObject, spawnPos, prefab.transform.rotation);
            prefab.gameObject.tag = tag;

            if (unitGO == null)
            {
                return null;
            }

            // The object is activated before the Unit lookup. UnitSpawn is raised after Tag is
            // set, so listeners see the final tag.
            unitGO.SetActive(true);
            Unit unit = unitGO.GetComponent<Unit>();
            if (unit == null)
            {
                return null;
            }

            unit.Tag = unitTag;

            unit.RaiseUnitEvent(UnitEvent.UnitSpawn, unit);
            return unit;
        }

        public void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(spawnPosition, range);
        }
        protected void OnUnitEventCallback(UnitEventInfo info)
        {
            // An owner change is logged, and it also ends tracking in the check below.
            if (info.unitEvent == UnitEvent.PlayerOwnerChange)
            {
                UniLog.Log(info.sender + " OnPlayerOwnerChange");
            }
            if (info.unitEvent == UnitEvent.PlayerOwnerChange ||
                info.unitEvent == UnitEvent.UnitDead ||
                info.unitEvent == UnitEvent.UnitDestroy)
            {
                // The Contains check stops a unit that reports more than one of these events, for
                // example death followed by destroy, from being subtracted twice.
                if (info.sender && this.spawnUnits.Contains(info.sender))
                {
                    info.sender.UnitEventCallback -= this.OnUnitEventCallback;
                    if (!this.usePlayerMaxPopulation)
                    {
                        this.currentPopulation -= UnitManager.GetUnitPopulation(info.sender.unitID);
                    }
                    this.spawnUnits.Remove(info.sender);
                }
            }
        }
        protected override void CleanUp()
        {
            base.CleanUp();
            // Unsubscribes from every still-alive tracked unit and skips destroyed entries.
            // Population is then reset to 0 as a whole rather than subtracted per unit.
            using (var e = this.spawnUnits.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    BaseUnit u = e.Current;
                    if (u == null)
                    {
                        continue;
                    }
                    u.UnitEventCallback -= this.OnUnitEventCallback;
                }
            }
            this.spawnUnits.Clear();
            this.currentPopulation = 0;
        }
        protected override void Initialize()
        {
            base.Initialize();
            this.currentPopulation = 0;
            this.spawnUnits.Clear();
        }

        /// <summary>
        /// Each wave action starts as an empty delegate, so the three trigger methods below can
        /// call it even with no subscriber.
        /// </summary>
        public Action<Wave> OnWaitWave = new Action<Wave>((a) => { });
        public Action OnStartWave = new Action(() => { });
        public Action OnStopWave = new Action(() => { });
        public void WaitWave(Wave w) { OnWaitWave(w); }
        public void StartWave() { OnStartWave(); }
        public void StopWave() { OnStopWave(); }
	}

}
