/*
 * Switches a unit's look between per-race child objects and tints its sprites with the owner's
 * team color. SetAppearance applies a player's race and color at once, or after a restartable
 * coroutine wait when that race has a positive delay and the object is active. Applying a race
 * activates the look whose array index equals the race value and moves the fog-of-war visibility
 * subscription to that look. It also updates the unit's race and chunk type, and buildings then
 * raise BuildFinished.
 */
using System.Collections;
using UnityEngine;

namespace valriren
{
    public class AppearanceComponent : PvpSyncBehaviour
    {
        /// <summary>
        /// Indexed by the integer value of Race; entries may be null.
        /// </summary>
        public GameObject[] m_Appearances;

        /// <summary>
        /// 合图之后显示动画，其他种族的单位显示会有一定程度的延迟
        /// </summary>
        public float[] delay;

        private BaseUnit mUnit;

        protected override void RealAwake()
        {
            mUnit = GetComponentInParent<BaseUnit>();
            if (mUnit && mUnit.playerOwner)
                SetTeamColor(mUnit.playerOwner.teamColorIndex);
        }

        /// <summary>
        /// Removes the visibility handler from each look's FOWRenderers on the look's own object,
        /// not its children.
        /// </summary>
        private void Destroy()
        {
            for (int i = 0, iMax = m_Appearances.Length; i < iMax; i++)
            {
                GameObject go = m_Appearances[i];
                if (go == null)
                    continue;
                FOWRenderers renderer = go.GetComponent<FOWRenderers>();
                if (renderer)
                    renderer.OnRenderChanged -= this.HandleOnRenderChanged;
            }
        }

        public void SetAppearance(Player p, bool useDelay = true)
        {
            // Coroutines can't be started on an inactive object, so an inactive one applies the
            // look at once.
            if (useDelay && GetAppearDelay(p) > 0 && gameObject.activeInHierarchy)
            {
                // Stopping by name first means a newer call replaces a pending delayed one rather
                // than running both.
                this.StopCoroutine("SetAppearanceCoroutine");
                this.StartCoroutine("SetAppearanceCoroutine", p);
            }
            else
            {
                ApplyAppearance(p);
            }
        }

        protected float GetAppearDelay(Player p)
        {
            // A null player, a negative race value or a race past the end of delay gives no delay.
            // For example, with delay {0, 0.5}, race value 1 waits 0.5 s and race value 2 waits 0.
            if (p == null)
                return 0;

            int raceIdx = (int)p.race;
            if ((int)raceIdx < 0 
                || delay == null
                || delay.Length <= raceIdx)
                return 0;

            return delay[raceIdx];
        }

        protected IEnumerator SetAppearanceCoroutine(Player p)
        {
            yield return new WaitForSeconds(GetAppearDelay(p));
            ApplyAppearance(p);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // A pending delayed look is dropped on disable and is not resumed on enable.
            StopAllCoroutines();
        }

        protected void ApplyAppearance(Player p)
        {
            if (p != null)
        {
            SetRace(p.race);
            SetTeamColor(p.teamColorIndex);
            }
            else
            {
                // With no player, the look falls back to the Neutral race and the neutral team
                // color.
                SetRace(Race.Neutral);
                SetTeamColor(PlayerSetting.GetColorIndex(PlayerTag.Neutral));
            }

            // A building raises BuildFinished after its look changes, which moves a build
            // animation back to walk or stand.
            if (mUnit != null && mUnit is Building)
            {
                mUnit.RaiseUnitEvent(UnitEvent.BuildFinished, mUnit);
            }
        }

        public tk2dBaseSprite CurrentSprite
        {
            get
            {
                for (int i = 0, iMax = m_Appearances.Length; i < iMax; i++)
                {
                    // Returns the sprite of the first active look. Empty entries are skipped.
                    if (m_Appearances[i] == null)
                        continue;
                    if (m_Appearances[i].gameObject.activeSelf)
                        return m_Appearances[i].GetComponentInChildren<tk2dBaseSprite>();
                }

                return null;
            }
        }

        private void SetRace(Race race)
        {
            int idx = (int)race;
            // A negative race value changes nothing; one past the end of m_Appearances hides every
            // look.
            if (idx < 0)
                return;

            for (int i = 0, iMax = m_Appearances.Length; i < iMax; i++)
            {
                GameObject go = m_Appearances[i];
                if (go == null)
                    continue;

                if (i == idx)
                {
                    go.SetActive(true);
                    FOWRenderers renderer = go.GetComponentInChildren<FOWRenderers>();
                    // Only the shown look reports fog-of-war visibility to the unit; hidden looks
                    // are unsubscribed.
                    if (renderer)
                        renderer.OnRenderChanged += this.HandleOnRenderChanged;
                }
                else
                {
                    go.SetActive(false);
                    FOWRenderers renderer = go.GetComponentInChildren<FOWRenderers>();
                    if (renderer)
                        renderer.OnRenderChanged -= this.HandleOnRenderChanged;
                }
            }

            if (mUnit)
            {
                mUnit.race = race;
            }

            ChunkComponent chunkComp = GetComponentInParent<ChunkComponent>();
            if (chunkComp)
            {
                chunkComp.chunkType = WarOfChunkSys.convertType(race);
            }
        }

        private void SetTeamColor(int teamColorIndex)
        {
            // Passing true includes inactive children, so looks of other races are recolored too.
            tk2dSprite[] sprites = GetComponentsInChildren<tk2dSprite>(true);
            foreach (tk2dSprite sprite in sprites)
            {
                // skip sub anim
                if (sprite.GetComponent<SubAnimator>() != null)
                    continue;
                UtilPlayer.SetTeamColor(sprite, teamColorIndex);
            }
        }

        /// <summary>
        /// FOW rendering changed
        /// </summary>
        /// <param name="bVisible"></param>
        private void HandleOnRenderChanged(bool bVisible)
        {
            if (mUnit)
            {
                // Becoming hidden under fog of war also deselects the unit.
                mUnit.IsVisible = bVisible;
                if (!bVisible)
                    mUnit.OnSelected(false);
            }
        }
    }
}
