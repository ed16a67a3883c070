using System;

#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using PathUtil = Pathfinding.Util.PathUtilities;

namespace valriren
{
    public class StriveComponent : PvpSyncBehaviour
    {
        private const float RANGE_FACTOR = 50f;

        protected StriveTrigger mStriveTrigger;
        public StriveTrigger_ByNear m_nearTrigger;
        public StriveTrigger_ByAmount m_amountTrigger;

        public MeshRenderer m_rangeMeshRenderer;
        GameObject RangeGO { get { return m_rangeMeshRenderer ? m_rangeMeshRenderer.gameObject : null; } }

        [Header("------------ set values ----------------------")]
        public StriveTriggerType m_striveType;
        public float m_regainHp = 10.0f;
        public float m_timeInterval = 6.0f;
        [Range(1, 30)]
        public int m_GridTriggerRange = 8;

        private BaseUnit mUnit;
        private BattleComponent mBattle;
        private AppearanceComponent mAppearance;
        private ChunkComponent mChunk;

        protected override void RealAwake()
        {
            this.mUnit = this.GetComponentInParent<BaseUnit>();
            this.mBattle = this.mUnit.GetComponent<BattleComponent>();
            this.mChunk = this.mUnit.GetComponent<ChunkComponent>();
            this.mAppearance = this.mUnit.GetComponentInChildren<AppearanceComponent>();
            if (m_rangeMeshRenderer)
            {
                m_rangeMeshRenderer.material.SetFloat("_range", RANGE_FACTOR * m_rangeMeshRenderer.transform.localScale.x);
                m_rangeMeshRenderer.material.SetColor("_Color", new Color(0.2f, 0.7f, 0.8f, 0.1f));
            }

            this.InitStrvieTrigger();

            PoolUtil.RegisterOnDespawnedEvent(gameObject, this.OnDespawned);
        }
        void Start()
        {
            if (!this.mUnit)
            {
                UniLog.LogError("StriveComponent.Start: mUnit is NULL");
                return;
            }
            if (GameMgr.gameType == GameType.PVE)
            {
                this.mUnit.UnitEventCallback += this.HandleOnUnitEventCallback;
            }

            Destroy(this.mUnit.GetComponent<tk2dSpriteAnimator>());
            Destroy(this.mUnit.GetComponent<tk2dBaseSprite>());
            Destroy(this.mUnit.GetComponent<Renderer>());
            Destroy(this.mUnit.GetComponent<MeshFilter>());

            if (this.mAppearance)
            {
                this.mAppearance.SetAppearance(this.mUnit.playerOwner, false);
            }


            if (this.mUnit.IsNeutralTag)
            {
                this.mBattle.enabled = false;
                this.CanBeTarget(false);
                this.ActiveTrigger();
            }
            else
            {
                this.CanBeTarget(true);
            }
        }
        protected override void OnDestroy()
        {
            base.OnDestroy();
            this.StopChunk();

            this.mUnit.UnitEventCallback -= this.HandleOnUnitEventCallback;
            if (this.mStriveTrigger)
            {
                this.mStriveTrigger.OnShowRangeRenderCallback -= this.HandleOnShowRangeRender;
            }
        }
        private void OnDespawned()
        {
            this.StopChunk();
        }

        public StriveTrigger StriveTrigger { get { return this.mStriveTrigger; } }

        private void InitStrvieTrigger()
        {
            if (m_amountTrigger)
            {
                m_amountTrigger.SetActive(false);
            }
            if (m_nearTrigger)
            {
                m_nearTrigger.SetActive(false);
            }

            if (this.m_striveType == StriveTriggerType.ByAmount)
            {
                this.mStriveTrigger = this.m_amountTrigger;
            }
            else
            {
                this.mStriveTrigger = this.m_nearTrigger;
            }

            if (this.mStriveTrigger)
            {
                this.mStriveTrigger.SetActive(true);
                this.mStriveTrigger.OnShowRangeRenderCallback += this.HandleOnShowRangeRender;
            }
        }
        public void ActiveTrigger()
        {
            this.mStriveTrigger.OnStrivedCallback += this.HandleOnStrivedCallback;
            this.mStriveTrigger.Resume();
        }
        public void DisactiveTrigger()
        {
            this.mStriveTrigger.Pause();
            this.mStriveTrigger.OnStrivedCallback -= this.HandleOnStrivedCallback;
        }
        private void HandleOnStrivedCallback(string t, bool strived)
        {
            this.CaptureByTag(t);
        }
        private void HandleOnUnitEventCallback(UnitEventInfo info)
        {
            if (info.unitEvent == UnitEvent.UnitDead)
            {
                this.CaptureByTag(PlayerTag.Neutral.ToString());
            }
        }
        protected void CaptureByTag(string t, bool fullHp = true)
        {
            this.mUnit.Tag = t;
            this.CancelInvoke("AutoRegain");
            if (this.mUnit.IsNeutralTag)
            {
                this.mBattle.enabled = false;
                this.CanBeTarget(false);
                this.ActiveTrigger();
                this.mUnit.race = Race.Neutral;
            }
            else
            {
                if (fullHp)
                {
                    this.mBattle.Resurrection(1.0f);
                }
                else
                {
                    this.mBattle.Resurrection(0.1f);
                    this.InvokeRepeating("AutoRegain", 1.0f, this.m_timeInterval);
                }
                this.CanBeTarget(true);
                this.DisactiveTrigger();
                Player p = PlayerManager.GetPlayer(this.mUnit.Tag);
                if (p)
                {
                    this.mUnit.race = p.race;
                }
            }

            this.mUnit.OnSelected(false);
            this.mUnit.RaiseUnitEvent(UnitEvent.PlayerOwnerChange, this.mUnit);
            if (this.mUnit is Building)
            {
                this.mUnit.RaiseUnitEvent(UnitEvent.BuildStart, this.mUnit);
            }

            this.Chunk(this.mUnit.race);

            if (this.mAppearance)
            {
                this.mAppearance.SetAppearance(this.mUnit.playerOwner, true);
            }
        }
        private void CanBeTarget(bool b)
        {
            this.mUnit.SetMask(UnitMask.canBeTargeted, b);
        }
        private void HandleOnShowRangeRender(bool toShow)
        {
            if (this.RangeGO == null)
            {
                return;
            }
            if (toShow ^ this.RangeGO.activeInHierarchy)
            {
                this.RangeGO.SetActive(toShow);
            }
        }
        private void StopChunk()
        {
            this.CancelInvoke("PaveChunk");
        }
        private void Chunk(Race race)
        {
            this.ClearChunk();
            if (race == Race.Neutral || race == Race.Unknown)
            {
                return;
            }
            this.CancelInvoke("PaveChunk");
            this.InvokeRepeating("PaveChunk", 0.0f, 1.0f);
        }
        private void ClearChunk()
        {
            if (this.mChunk == null)
            {
                return;
            }
            this.mChunk.clear();
        }
        private void PaveChunk()
        {
            if (this.mChunk == null)
            {
                return;
            }
            if (WarOfChunkSys.Instance == null)
            {
                return;
            }
            if (LevelSingleton<WarOfChunkSys>.Instance.isChunkCompatibilityTag(this.mUnit.unitTransform.position, WarOfChunkSys.convertType(this.mUnit.race)))
            {
                this.mChunk.beginChunk();
                this.CancelInvoke("PaveChunk");
            }
        }
    }
}
