using System;
using System.IO;
using UnityEngine;
using Xunit;
using static valriren.Tests.GameHarness;

namespace valriren.Tests
{
    /// <summary>
    /// The rules that battles rest on, through the game's own classes as a battle joins them: the
    /// engine object that GameMgr carries (PvpEngine), the level singletons that
    /// BaseLevelController creates for the units (PlayerManager, PoolToolManager, UnitManager,
    /// QueueUpdator), and units made by UnitManager.CreateUnit from a prefab (Unit with
    /// BattleComponent) that read their stats from Config/UnitConfig and Config/UnitLevelConfig,
    /// written here with one row each (Config/DamageFactorConfig empty: every attacker deals its
    /// plain damage).
    /// </summary>
    [Collection("Engine")]
    public class BattleTests : IDisposable
    {
        private const UnitIDEnum UnitID = UnitIDEnum.AU_Stalker;
        private const int Hp = 50;
        private const int Atk = 31;

        private readonly string m_folder = NewFolder("battle");

        /// <summary>
        /// Stands for the assets: the prefabs hang under an inactive root, so they do not wake, as
        /// a prefab that is not in the scene does not.
        /// </summary>
        private readonly GameObject m_assets;

        public BattleTests()
        {
            string config = Path.Combine(m_folder, "Resources", "Config");
            Directory.CreateDirectory(config);
            File.WriteAllText(Path.Combine(config, "UnitConfig.json"),
                "{\"" + UnitID + "#\":{\"ID\":\"" + UnitID + "\",\"Population\":1,\"Scale\":1,\"View\":300,\"MoveSpeed\":100}}");
            File.WriteAllText(Path.Combine(config, "UnitLevelConfig.json"),
                "{\"" + UnitID + "#1#\":{\"ID\":\"" + UnitID + "\",\"MaxLevel\":1,\"Level\":1,\"Hp\":" + Hp + ",\"Atk\":" + Atk + "}}");
            File.WriteAllText(Path.Combine(config, "DamageFactorConfig.json"), "{}");
            StartEngine(m_folder, "Battle");
            // The tables are read through the assets that GameMgr holds, and kept for the process:
            // they are read again from this folder.
            GameMgr.Assets = new AssetsMgr();
            UnitData.GetAll(true);
            UnitLevelData.GetAll(true);

            // What GameMgr and BaseLevelController do before a battle's units are created.
            new GameObject("GameMgr").AddComponent<PvpEngine>();
            PvpEngine.ResetPvpEngine();
            PvpSyncBehaviour.ResetMono();
            LevelSingleton<PlayerManager>.CreateInstance();
            LevelSingleton<PoolToolManager>.CreateInstance();
            LevelSingleton<UnitManager>.CreateInstance();
            LevelSingleton<QueueUpdator>.CreateInstance();
            PvpEngine.Paused = false;

            m_assets = new GameObject("Assets");
            m_assets.SetActive(false);
        }

        public void Dispose()
        {
            EngineHost.Reset();
            PvpEngine.ResetPvpEngine();
            Directory.Delete(m_folder, true);
        }

        private T CreatePrefab<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.parent = m_assets.transform;
            return go.AddComponent<T>();
        }

        /// <summary>
        /// A unit of the configured type, created and started as a spawner creates it.
        /// </summary>
        private Unit CreateUnit(string tag, bool destroyOnDead = true)
        {
            var prefab = CreatePrefab<Unit>(UnitID.ToString());
            prefab.m_unitID = UnitID;
            prefab.gameObject.AddComponent<BattleComponent>().destroyOnDead = destroyOnDead;
            var unit = (Unit)UnitManager.CreateUnit(Vector3.zero, prefab, tag);
            EngineHost.RunFrames(1);
            return unit;
        }

        /// <summary>
        /// Lets the attacker strike the target once, as its melee release does (HitEnemy).
        /// </summary>
        private static void Strike(Unit attacker, Unit target)
        {
            target.battle.GetHit(new HitInfo(attacker.battle, target.battle));
        }

        private static Func<int> CountEvents(BaseUnit unit, UnitEvent e)
        {
            int count = 0;
            unit.UnitEventCallback += info =>
            {
                if (info.unitEvent == e)
                {
                    count++;
                }
            };
            return () => count;
        }

        [Fact]
        public void AUnitHitUntilItDiesRaisesItsDeathAndLeavesTheUnitManager()
        {
            Unit attacker = CreateUnit(PlayerTag.Player0.ToString());
            Unit target = CreateUnit(PlayerTag.Player1.ToString());
            Func<int> deaths = CountEvents(target, UnitEvent.UnitDead);
            int networkID = target.networkID;
            Assert.Equal(Hp, target.battle.hp);
            Assert.Contains(target, UnitManager.allUnits);

            Strike(attacker, target);
            EngineHost.RunFrames(1);
            Assert.Equal(Hp - (Atk - target.battle.finalArmor), target.battle.hp);
            Assert.Equal(0, deaths());

            Strike(attacker, target);
            EngineHost.RunFrames(2);

            Assert.Equal(1, deaths());
            Assert.True(target == null);
            Assert.DoesNotContain(target, UnitManager.allUnits);
            Assert.Null(UnitManager.GetUnit(networkID));
            Assert.Contains(attacker, UnitManager.allUnits);
        }

        [Fact]
        public void AUnitKeptAfterDeathRaisesItsDeathOnceAndStaysRegistered()
        {
            Unit attacker = CreateUnit(PlayerTag.Player0.ToString());
            Unit target = CreateUnit(PlayerTag.Player1.ToString(), false);
            Func<int> deaths = CountEvents(target, UnitEvent.UnitDead);

            // Hit below zero; the battle component checks for death on every frame that follows.
            Strike(attacker, target);
            Strike(attacker, target);
            EngineHost.RunFrames(5);

            Assert.True(target.isDead);
            Assert.Equal(1, deaths());
            Assert.Contains(target, UnitManager.allUnits);
        }

        /// <summary>
        /// The crab's armour buff (+5 armour) as its prefab holds it, lasting the given time.
        /// </summary>
        private Buff_CommonValue ArmorBuff(float lastTime)
        {
            var buff = CreatePrefab<Buff_CommonValue>("Buff_Armor");
            buff.buffID = BuffIdEnum.UU_Crab_Armor;
            buff.lastTime = lastTime;
            buff.buffValue.armor = 5;
            return buff;
        }

        [Fact]
        public void ABuffAddedAndRemovedChangesAndRestoresWhatItBuffs()
        {
            Unit unit = CreateUnit(PlayerTag.Player0.ToString());
            var buff = ArmorBuff(-1);
            buff.buffValue.hp = 20;
            buff.buffValue.damagePercent = 0.5f;
            float armor = unit.battle.finalArmor;
            float damage = unit.battle.finalDamage;

            // Added again, the same buff only restarts; it does not stack.
            Buff added = unit.AddBuff(buff);
            Assert.Same(added, unit.AddBuff(buff));
            EngineHost.RunFrames(1);

            Assert.Same(added, unit.GetBuff(BuffIdEnum.UU_Crab_Armor));
            Assert.Equal(armor + 5, unit.battle.finalArmor);
            Assert.Equal(Hp + 20, unit.battle.fullHp);
            Assert.Equal(Hp + 20, unit.battle.hp);
            Assert.Equal(damage * 1.5f, unit.battle.finalDamage);

            unit.RemoveBuff(added);
            EngineHost.RunFrames(1);

            Assert.Null(unit.GetBuff(BuffIdEnum.UU_Crab_Armor));
            Assert.True(added == null);
            Assert.Equal(armor, unit.battle.finalArmor);
            Assert.Equal(Hp, unit.battle.fullHp);
            Assert.Equal(Hp, unit.battle.hp);
            Assert.Equal(damage, unit.battle.finalDamage);
        }

        [Fact]
        public void ABuffRemovesItselfWhenItsTimeIsOver()
        {
            Unit unit = CreateUnit(PlayerTag.Player0.ToString());
            var buff = ArmorBuff(0.5f);
            float armor = unit.battle.finalArmor;

            unit.AddBuff(buff);
            EngineHost.RunFrames(10);
            Assert.Equal(armor + 5, unit.battle.finalArmor);

            EngineHost.RunFrames(40);
            Assert.Null(unit.GetBuff(BuffIdEnum.UU_Crab_Armor));
            Assert.Equal(armor, unit.battle.finalArmor);
        }

        [Fact]
        public void ABuffLengthenedByItsTimeFactorGetsItsTimeBackWhenRemoved()
        {
            Unit unit = CreateUnit(PlayerTag.Player0.ToString());
            var buff = ArmorBuff(4);
            buff.buffValue.buffTimeFactor = 0.5f;

            Buff added = unit.AddBuff(buff);
            Assert.Equal(6, added.lastTime);
            unit.RemoveBuff(added);
            Assert.Equal(4, added.lastTime);
        }

        private class SetCanBeAttacked : valriren.Actions.Action_SetUnitBehaviour
        {
            public void Set(BaseUnit unit, bool canBeAttacked)
            {
                mCategoryType = valriren.Actions.UnitCategoryType.SceneUnit;
                mUnitsInScene.Add(unit);
                mCommandType = valriren.Actions.UnitBehaviourType.CanBeAttacked;
                mCommandToogleArg = canBeAttacked;
            }
        }

        [Fact]
        public void AControlUnitsActionSetToCannotBeAttackedMakesItsUnitsUntargetable()
        {
            Unit unit = CreateUnit(PlayerTag.Player0.ToString());
            Assert.True(unit.canBeTargeted);
            var action = new GameObject("Level").AddComponent<SetCanBeAttacked>();
            action.Set(unit, false);

            action.ExecuteAction(unit, null, null);
            Assert.False(unit.canBeTargeted);
        }

        [Fact]
        public void AChangeHpIncreaseHealsItsWoundedTarget()
        {
            Unit healer = CreateUnit(PlayerTag.Player0.ToString());
            Unit wounded = CreateUnit(PlayerTag.Player0.ToString());
            Strike(CreateUnit(PlayerTag.Player1.ToString()), wounded);
            EngineHost.RunFrames(1);
            float hp = wounded.battle.hp;
            Assert.True(hp < Hp - 20);

            // A skill's Change Hp node as it is set by default (the hit event sent), on the
            // wounded unit.
            var heal = new GameObject("Skill").AddComponent<Action_ChangeHp>();
            heal.changeType = ChangeType.Increase;
            heal.target.value = wounded.gameObject;

            Assert.Equal(NodeCanvas.Status.Success, heal.ExecuteAction(healer, null, null));
            Assert.Equal(hp + 20, wounded.battle.hp);
        }

        /// <summary>
        /// A ground unit with its sprite animation, in a battle without an occlusion manager (an
        /// exception in one behaviour's update ends the engine's frame for the rest).
        /// </summary>
        [Fact]
        public void AGroundUnitWithItsAnimationRunsItsFramesWithoutAnOcclusionManager()
        {
            var prefab = CreatePrefab<Unit>(UnitID.ToString());
            prefab.m_unitID = UnitID;
            prefab.gameObject.AddComponent<BattleComponent>();
            prefab.gameObject.AddComponent<MeshRenderer>();
            prefab.gameObject.AddComponent<tk2dSprite>();
            prefab.gameObject.AddComponent<tk2dSpriteAnimator>();
            prefab.gameObject.AddComponent<AnimationComponent>();
            int exceptions = 0;
            Application.LogCallback count = (condition, stackTrace, type) =>
            {
                if (type == LogType.Exception)
                {
                    exceptions++;
                }
            };
            Application.logMessageReceived += count;
            try
            {
                UnitManager.CreateUnit(Vector3.zero, prefab, PlayerTag.Player0.ToString());
                EngineHost.RunFrames(5);
            }
            finally
            {
                Application.logMessageReceived -= count;
            }
            Assert.Equal(0, exceptions);
        }

        /// <summary>
        /// A unit that an effect hides until it appears (ExecuteMode.UnitAppear), made as
        /// EffectManager makes it: the effect has no particles and so ends before the unit's
        /// appear time, and the unit appears all the same.
        /// </summary>
        [Fact]
        public void AUnitHiddenByAnAppearEffectThatEndsFirstStillAppears()
        {
            Unit unit = CreateUnit(PlayerTag.Player0.ToString());
            var effect = CreatePrefab<ParticleEffect>("Effect_Appear");
            effect.executeMode = EffectBase.ExecuteMode.UnitAppear;
            effect.unitAppearTime = 2f;

            GameObject go = EffectManager.CreateEffect(unit.gameObject, effect.gameObject);
            Assert.False(unit.gameObject.activeSelf);
            EngineHost.RunFrames(5);

            // The effect has ended: destroyed, or back in the pool.
            Assert.True(go == null || !go.activeSelf);
            Assert.True(unit.gameObject.activeSelf);
        }

        /// <summary>
        /// Whether the position lies on the tile as the path graph lays it (RhombusGridGraph): a
        /// square of 48 in logic space round the tile's position.
        /// </summary>
        private static bool OnTile(tk2dTileMap map, Vector3 position, int x, int y)
        {
            Vector3 d = AstarUtil.GameToLogicPos(position) - AstarUtil.GameToLogicPos(map.GetTilePosition(x, y));
            return Mathf.Abs(d.x) < 24 && Mathf.Abs(d.z) < 24;
        }

        /// <summary>
        /// A 16 by 16 isometric tile map with a wall on column 8, rows 4 to 11, the path-finding
        /// object whose graph scans it in its Awake, and a unit with its movement made by
        /// UnitManager on tile (4, 8), ordered to tile (12, 8): it walks round the wall.
        /// </summary>
        [Fact]
        public void AUnitOrderedToMoveWalksRoundAWallToItsGoal()
        {
            var map = new GameObject("TileMap").AddComponent<tk2dTileMap>();
            map.width = map.height = 16;
            map.data.tileType = tk2dTileMapData.TileType.Isometric;
            // Diamonds that are the graph's squares of 48 in logic space.
            map.data.tileSize = new Vector3(48 * Mathf.Sqrt(2), 12 * Mathf.Sqrt(2), 0);
            map.tileStates = new tk2dTileMap.TileState[256];
            for (int y = 4; y <= 11; y++)
            {
                map.tileStates[y * 16 + 8] = tk2dTileMap.TileState.OM_Obstacle;
            }
            new GameObject("MovePathTileManager").AddComponent<MovePathTileManager>();
            var astar = new GameObject("AStar");
            astar.AddComponent<MovePathAstar>();
            astar.AddComponent<Pathfinding.RVO.RVOSimulator>();
            astar.AddComponent<AstarPathManager>();
            AstarPath.active.astarData.AddGraph(typeof(RhombusGridGraph));
            var prefab = CreatePrefab<Unit>(UnitID.ToString());
            prefab.m_unitID = UnitID;
            prefab.gameObject.AddComponent<BattleComponent>();
            prefab.gameObject.AddComponent<MovePath>();
            prefab.gameObject.AddComponent<MovePathFsmOwner>();
            prefab.gameObject.AddComponent<UnitAIOwner>();
            var unit = (Unit)UnitManager.CreateUnit(map.GetTilePosition(4, 8), prefab, PlayerTag.Player0.ToString());
            EngineHost.RunFrames(1);

            unit.Command(new UnitCommand_ForceMove(map.GetTilePosition(12, 8)));
            for (int frame = 0; frame < 600 && !OnTile(map, unit.transform.position, 12, 8); frame++)
            {
                EngineHost.RunFrames(1);
                for (int y = 4; y <= 11; y++)
                {
                    Assert.False(OnTile(map, unit.transform.position, 8, y));
                }
            }
            Assert.True(OnTile(map, unit.transform.position, 12, 8));
        }

        /// <summary>
        /// A gate closed again within the 2 seconds that its opening takes keeps its obstacles.
        /// </summary>
        [Fact]
        public void AGateClosedWhileItOpensKeepsItsObstacles()
        {
            var go = new GameObject("Gate");
            go.SetActive(false);
            var gate = go.AddComponent<LevelElement_Gate>();
            gate.m_closed = new GameObject("Closed");
            gate.m_open = new GameObject("Open");
            gate.m_obsacles = new GameObject("Obstacles");
            go.SetActive(true);

            gate.Open(true);
            EngineHost.RunFrames(5);
            gate.Open(false);
            float closedAt = PvpTime.time;
            for (int frame = 0; frame < 600 && PvpTime.time < closedAt + 3; frame++)
            {
                EngineHost.RunFrames(1);
            }

            Assert.True(PvpTime.time >= closedAt + 3);
            Assert.False(gate.IsOpen);
            Assert.True(gate.m_obsacles.activeSelf);
        }
    }
}
