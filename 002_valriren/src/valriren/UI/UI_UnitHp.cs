/*
 * Draws a unit's HP bar. BindUnit parents the bar to a unit, and AutoFit sizes each bar piece from
 * the unit's UI data and then calls Init. Init caches the BattleComponent and subscribes to unit
 * events. Each frame, Update hides the bar while the unit's renderer is off. When a fill effect is
 * requested, Update runs that coroutine instead. Otherwise it shows the bar only while the unit is
 * damaged or corrupted, sizes the real bar to HP, lets a trailing bar shrink toward it, overlays
 * the corrupt bar, and colours by side. Hide undoes the binding.
 */
using System;
using System.Collections;
using UnityEngine;
using valriren;


namespace valriren.UI
{
    public class UI_UnitHp : MonoBehaviour
    {
		/// <summary>
		/// LowHp compares the HP percent against this threshold, so below half HP counts as low.
		/// </summary>
		const float mLowHpPercent = 0.5f 
            ;


        /// <summary>
        /// Cached in Init and compared with the unit's owner to choose friendly or alien colours.
        /// </summary>
        Player mLocalPlayer;

        /// <summary>
        /// Width of the trailing bar (m_HpBar). It catches up with the real bar over several frames
        /// instead of jumping.
        /// </summary>
        protected Vector2 currentDimension;
        protected Vector2 currentCorruptDimension;
        [NonSerialized]
        protected Vector2 originDimension = Vector2.zero;
        private Vector2 currentRealDimension;

        public GameObject m_Hp;
        
        public tk2dSlicedSprite m_HpBar;
        public tk2dSlicedSprite m_HpBarReal;
	    public tk2dSlicedSprite m_HpBarBg;
        public tk2dSlicedSprite m_HpBarBg2;
        public tk2dSlicedSprite m_HpEffect;
		public tk2dSlicedSprite m_CorruptBar;
		private Color m_CorruptBarColor;
	
        private GameObject mCacheCorruptGO;
        private GameObject mCacheEffectGO;
        private GameObject mCacheArrowGO;
		private Transform mCacheArrowTrans;
        private Transform mCacheHpTrans;

		public float hpBarShowTime = 3f;

        public float m_blinkTime = 0.01f;
        public float m_blinks = 5;
		public float m_progressTime = 0.001f;
		public float m_steps = 10;
		public float m_stay = 0.5f;
        //left &right border size of the back texture 
        private float m_borderLeft;
		private float m_borderRight;
		private float m_spriteSizeX;

		[Header("------------- union color ------------")]
		public Color m_unionColor = Color.green;
		public Color m_unionColorLow = Color.red;

		[Header("------------- alien color ------------")]
		public Color m_alienColor = Color.green;
		public Color m_alienColorLow = Color.red;

		/// <summary>
		/// Set and cleared through unit events. While set, the bar stays visible even at full HP
		/// and shows the corrupt overlay.
		/// </summary>
		private Debuff_ArmsCorruptor m_corruptbuff;

		private BaseUnit m_unit;
		private Renderer m_render;
		private BattleComponent battle;
		public tk2dSprite m_arrow;
		public bool m_IsEffect =false;
		private bool m_EffectAniming = false;
		
		[Header("------------- Tip On Head ------------")]
		public GameObject m_dangerTip;


		private void Awake()
        {
            if (m_CorruptBar)
			{
				m_CorruptBarColor = m_CorruptBar.color;
				mCacheCorruptGO = m_CorruptBar.gameObject;
				mCacheCorruptGO.SetActive(false);
			}
            if (m_HpEffect)
            {
                mCacheEffectGO = m_HpEffect.gameObject;
                mCacheEffectGO.SetActive(false);
            }
            if ((bool)m_arrow) 
			{
				mCacheArrowGO = m_arrow.gameObject;
				mCacheArrowGO.SetActive(false);
				mCacheArrowTrans = m_arrow.transform;
			}

            if (m_dangerTip)
                m_dangerTip.SetActive(false);

			// m_HpBarReal is read without a null check, so it must be assigned on the prefab.
			m_borderLeft = m_HpBarReal.borderLeft;
			m_borderRight = m_HpBarReal.borderRight;
        }

        /// <summary>
        /// Only called from AutoFit, after the bars are resized, so originDimension is the fitted
        /// width.
        /// </summary>
        void Init()
        {   
            battle = gameObject.GetComponentInParent<BattleComponent>();
            m_render = m_unit.GetComponent<Renderer>();
            m_Hp.SetActive(false);
            mLocalPlayer = PlayerManager.localPlayer;

            if (m_unit)
			{
				m_unit.UnitEventCallback += HandleOnUnitEventCallback;
			}
            if(battle)
                battle.lastHpChangeTime = -hpBarShowTime;

			// Width of the bar's sprite definition. Bars narrower than this lose their borders.
			m_spriteSizeX = m_HpBarReal.GetCurrentSpriteDef().boundsData[1].x;
			originDimension = m_HpBar.dimensions;
			ResetDismensions();
        }

        /// <summary>
        /// Unsubscribing keeps the unit from calling into a destroyed component.
        /// </summary>
        void OnDestroy()
        {
            if (m_unit)
			{
				m_unit.UnitEventCallback -= HandleOnUnitEventCallback;
			}
        }

        bool IsLocalUnit
        {
            get
            {
                if (mLocalPlayer == null || m_unit.playerOwner == null)
                    return false;
                return m_unit.playerOwner == mLocalPlayer;
            }
        }

        bool IsLocalOrFriendUnit
        {
            get
            {
                if (mLocalPlayer == null || m_unit.playerOwner == null)
                    return false;
                return m_unit.playerOwner == mLocalPlayer || mLocalPlayer.IsFriend(m_unit.playerOwner);
            }
        }

        bool IsLocalEnemy
        {
            get
            {
                return mLocalPlayer != null && mLocalPlayer.teamManager != null && mLocalPlayer.teamManager.CurrentUnit == m_unit;
            }
        }

        /// <summary>
        /// Puts the real bar at full size and the corrupt bar at zero width. The trailing width
        /// follows current HP, and m_HpBar picks that width up in Update.
        /// </summary>
        void ResetDismensions()
        {
            m_HpBarReal.dimensions = originDimension;
            currentDimension = originDimension;
			currentDimension.x = CurrentDimensionX;
            
			currentCorruptDimension = originDimension;
            currentCorruptDimension.x = 0;
            m_CorruptBar.dimensions = currentCorruptDimension;

            currentRealDimension = originDimension;
			m_HpBarReal.borderLeft = m_borderLeft;
            m_HpBarReal.borderRight = m_borderRight;
            m_HpBar.borderLeft = m_borderLeft;
            m_HpBar.borderRight = m_borderRight;
        }

        /// <summary>
        /// A BuffAdd sets m_corruptbuff from eventData[0] when that entry is a Debuff_ArmsCorruptor.
        /// Removing a Debuff_ArmsCorruptor clears the bar.
        /// </summary>
        void HandleOnUnitEventCallback(UnitEventInfo obj)
        {
            if (obj.unitEvent == UnitEvent.BuffAdd)
            {
                Debuff_ArmsCorruptor added = obj.eventData[0] as Debuff_ArmsCorruptor;
                if (added != null)
                    m_corruptbuff = added;
            }
            else if (obj.unitEvent == UnitEvent.BuffRemove && obj.eventData[0] is Debuff_ArmsCorruptor)
            {
                m_CorruptBar.dimensions = Vector2.zero;
                m_corruptbuff = null;
            }
            else if ((obj.unitEvent == UnitEvent.PlayerOwnerChange) || 
				(obj.unitEvent == UnitEvent.UnitDead))
            {
                // Owner change or death cancels any running fill effect and hides its pieces.
                // Update then goes back to normal bar drawing.
                m_IsEffect = false;
                StopCoroutine("StartEffect");
                m_EffectAniming = false;
                if (mCacheEffectGO)
                    mCacheEffectGO.SetActive(false);
                if (mCacheArrowGO)
                    mCacheArrowGO.SetActive(false);
            }
        }
	
		/// <summary>
		/// Width is originDimension.x times HP percent clamped to 0..1. For example, 100 × 0.37
		/// gives 37, and with no BattleComponent the width is 0. As a side effect, both bars drop
		/// their borders below m_spriteSizeX and get them back above it.
		/// </summary>
		float CurrentDimensionX
		{
			get
			{
                float dim = 0;
                if (battle)
                {
                    dim = originDimension.x * Mathf.Clamp01(battle.hpPercent);
                }
                if (dim < m_spriteSizeX){
					m_HpBarReal.borderLeft = 0;
					m_HpBarReal.borderRight = 0;
					m_HpBar.borderLeft = 0;
					m_HpBar.borderRight = 0;
				}else{
					m_HpBarReal.borderLeft = m_borderLeft;
					m_HpBarReal.borderRight = m_borderRight;
					m_HpBar.borderLeft = m_borderLeft;
					m_HpBar.borderRight = m_borderRight;
				}
				return dim;
			}
		}

        protected bool isShowHpBar
        {
            get
            {
                // The bar is hidden when there is no BattleComponent, it is disabled or dead, or
                // no unit is bound.
                if (battle == null || !battle.enabled || battle.isDead || m_unit == null)
                {
                    return false;
                }
                if (m_corruptbuff)
                    return true;
                // Without corruption, the bar shows only while final HP is below full HP.
                return battle.finalHp < battle.fullHp;
            }
        }

		bool LowHp
		{
			get
			{
				return battle.hpPercent < mLowHpPercent;
			}
		}

        /// <summary>
        /// True only for movable non-building units below the low-HP threshold.
        /// </summary>
        bool IsInDanger
        {
            get
            {
                if (m_unit == null || battle == null)
                    return false;
                if (!m_unit.canMove) //only for units
                    return false;

                if (m_unit is Building) //not for building
                    return false;

				return LowHp;
            }
        }


        void Update()
        {
			// This check comes first, so an invisible unit never shows its bar, even during the
			// fill effect.
			if (m_render!= null && !m_render.enabled){
				//need to hide this hp
    			if (m_Hp.activeSelf){
					m_Hp.SetActive(false);
				}
				return;
			}
			
			

			if(m_IsEffect){

				// m_EffectAniming makes sure the coroutine starts once per request. StartEffect
				// clears both flags when it finishes.
				if(!m_EffectAniming){
					m_EffectAniming = true;
					StopCoroutine("StartEffect");
					StartCoroutine("StartEffect");
				}	
				return;
			}

			
            if (battle == null)
            {
                return;
            }

            if (!isShowHpBar)
            {
                if (m_Hp.activeSelf)
                {
                    m_Hp.SetActive(false);
                }
                // Keeping the width current while hidden makes the clamp below yield exactly dx on
                // the next shown frame. The trailing bar then snaps instead of sliding down from a
                // stale width.
                currentDimension.x = CurrentDimensionX;
                return;
            }

            if(!m_Hp.activeSelf)
            {
                m_Hp.SetActive(true);
            }

            // update diemsions
            currentRealDimension = m_HpBarReal.dimensions;
            currentRealDimension.x = CurrentDimensionX;
            m_HpBarReal.dimensions = currentRealDimension;

			float dx = CurrentDimensionX;
            
			//when is going down 
			if (dx < m_HpBar.dimensions.x) {
				// Each frame the trailing bar moves a fifth of the gap, clamped to 1–10, and never
				// past the real width. For example, at 80 wide with dx 50 the gap is 30, so it
				// moves 6 to 74. A gap of 3 still moves 1. Rising HP snaps straight to dx.
				float step = Mathf.Clamp((m_HpBar.dimensions.x - dx)/5, 1f, 10f);
				currentDimension.x = Mathf.Clamp(currentDimension.x - step,dx,currentDimension.x);
			}else{
				currentDimension.x = dx;
			}
		    m_HpBar.dimensions = currentDimension;



			//now update hp corrupt debuff
			if (m_corruptbuff)
			{
				// The corrupt overlay is a fraction of the full width, independent of HP. Its
				// stored colour is reapplied every frame.
				currentCorruptDimension.x = originDimension.x * Mathf.Clamp01(m_corruptbuff.corruptedHpPercent);
				m_CorruptBar.color = m_CorruptBarColor;
				m_CorruptBar.dimensions = currentCorruptDimension;
				mCacheCorruptGO.SetActive(true);
			}
			else
			{
				mCacheCorruptGO.SetActive(false);
			}


            //update color
            UpdateColor(1 - battle.hpPercent);
        }

        /// <summary>
        /// Local and friendly units use the union pair, and others use the alien pair. If the owner
        /// has DisplayOpposite, the pairs swap.
        /// </summary>
        void UpdateColor(float t)
        {
            if (m_unit && m_unit.playerOwner && m_unit.playerOwner.DisplayOpposite)
            {
                //display opposite
                if (IsLocalOrFriendUnit)
                {
                    m_HpBarReal.color = Color.Lerp(m_alienColor, m_alienColorLow, t);
                }
                else
                {
                    m_HpBarReal.color = Color.Lerp(m_unionColor, m_unionColorLow, t);
                }
            }
            else
            {
                if (IsLocalOrFriendUnit)
                {
                    m_HpBarReal.color = Color.Lerp(m_unionColor, m_unionColorLow, t);
                }
                else
                {
                    m_HpBarReal.color = Color.Lerp(m_alienColor, m_alienColorLow, t);
                }
            }
        }

        /// <summary>
        /// Fill animation from the current width up to full width, with the arrow tracking the
        /// bar's right end. There are m_steps+1 stages, and each first fades m_HpEffect's alpha
        /// toward 0.5 over m_blinks+1 waits. With the defaults that is 11 × 6 = 66 blink waits of
        /// 0.01 s, each lasting at least one frame. At the end it restores the colour, fills the
        /// bar, reports 100 to HpChangePercent, clears the flags and hides the bar. m_arrow and
        /// m_HpEffect must be assigned.
        /// </summary>
        private IEnumerator StartEffect()
        {
            if (mCacheEffectGO)
                mCacheEffectGO.SetActive(true);
            if (mCacheArrowGO)
                mCacheArrowGO.SetActive(true);

            m_HpBar.dimensions = currentDimension;
            m_HpBarReal.dimensions = currentDimension;
			Vector3 p = mCacheArrowTrans.localPosition;
			p.x = m_HpBarReal.dimensions.x;
			mCacheArrowTrans.localPosition = p;
			
            Vector2 from = m_HpBarReal.dimensions;
            Vector2 to = originDimension;

            Color fromColor = m_HpEffect.color;
            Color toColor = fromColor;
            toColor.a = 0.5f;

            m_Hp.SetActive(true);
            for (float j = 0; j <= m_steps; j++)
            {
                for (float i = 0; i <= m_blinks; i++)
                {
                    m_HpEffect.color = Color.Lerp(fromColor, toColor, i / m_blinks);
                    yield return new WaitForSeconds(m_blinkTime);}

                m_HpBarReal.dimensions = Vector2.Lerp(from, to, j / m_steps);
				p.x = m_HpBarReal.dimensions.x;
				mCacheArrowTrans.localPosition = p;
				// Colour runs from the low colour at the first stage to the base colour at the
				// last.
				UpdateColor (1 - j/m_steps);
                yield return new WaitForSeconds(m_progressTime);
            }
            
            if (mCacheEffectGO)
                mCacheEffectGO.SetActive(false);
            if (mCacheArrowGO)
                mCacheArrowGO.SetActive(false);

            yield return new WaitForSeconds(m_stay);

            m_HpEffect.color = fromColor;
            m_HpBarReal.dimensions = to;
            battle.HpChangePercent(100);
            m_IsEffect =false;
			m_EffectAniming = false;
            m_Hp.SetActive(false);
        }
		
		public GameObject AttachPoint
		{
			get
			{
				return m_dangerTip;
			}
		}

        void AutoFit(BaseUnit unit)
        {
            // On these early returns, Init never runs and the object is not activated. With no
            // BattleComponent, Update then draws nothing.
            if (m_HpBarBg == null || m_HpBar == null || m_Hp == null)
            {
                return;
            }

            if (unit.ui.hpCenter.y <= 0)
            {
                return;
            }
            
			mCacheHpTrans = m_Hp.transform;

            //hp UI
            Vector2 v = m_HpBarBg.dimensions;
            v.x = unit.ui.hpSize.x;
			
            m_HpBarBg.dimensions = v;
            //hpbar
            v = m_HpBar.dimensions;
            // Inner bars are 4 units narrower than the background, so an hpSize.x of 60 gives bars
            // 56 wide.
            v.x = unit.ui.hpSize.x - 4;
            m_HpBar.dimensions = v;

            //Real hpbar
            m_HpBarReal.dimensions = v;

			//corurt bar
            m_CorruptBar.dimensions = v;


            //hp back
            m_HpBarBg2.dimensions = v;
            //center
            mCacheHpTrans.localPosition = unit.ui.hpCenter;
            // The danger tip sits 40 units above the bar's centre.
            m_dangerTip.transform.localPosition = new Vector3(0, mCacheHpTrans.localPosition.y + 40f, 0f);
            // Init runs after resizing so originDimension captures the fitted width.
            Init();
            transform.localScale = Vector3.one;
            gameObject.SetActive(true);
        }


		public void BindUnit(BaseUnit unit)
		{
			// A null unit only clears the binding. Otherwise the bar is parented, registered as
			// the unit's hpUI, and fitted.
			m_unit = unit;
			if (unit) {
				transform.parent = unit.unitTransform;
				transform.localPosition = Vector3.zero;
                unit.hpUI = this;
                AutoFit(unit);
			}
		}

		public void Hide()
		{
			if (m_unit)
			{
				m_unit.UnitEventCallback -= HandleOnUnitEventCallback;
				m_unit.hpUI = null;
				transform.parent = null;
				m_unit = null;
			}
		}

        bool IsDangerDisabled
        {
            get
            {
                return true;
            }
        }

        void ShowDanger(bool toShow)
        {
            if (IsDangerDisabled)
                return;

            if (m_unit == null || !(m_unit is Unit))
                return;
            
            // The XOR is true only when the requested state differs from the current one, so
            // SetActive is called only on a change.
            if (m_dangerTip && (toShow ^ m_dangerTip.activeSelf))
            {
                m_dangerTip.SetActive(toShow);
            }
        }
    }
}
