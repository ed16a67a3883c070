/*
 * Places a selection marker over a unit: four corner sprites, a square outline sized to the unit's
 * grid footprint and, for attack buildings with a range, a shader-drawn range area. ShowBuildUI
 * only places the marker. ShowMoveUI also animates the unit's own sprite with a quick
 * grow-and-shrink and an endless color ping-pong that drains the blue channel. Both animations are
 * iTween tweens on the unit's object that call back into this component. The marker reparents
 * itself under the chosen unit and remembers that unit's sprite, color and scale. Hide and each
 * new ShowUI first stop the tweens and restore those values before switching.
 */
using UnityEngine;

namespace valriren
{
	public class UI_DefenseArrow : MonoBehaviour 
	{
		private const string mTweenName 		= "UI_DefenseArrowReadyToMove";
        private const string mScaleTweenName    = "UI_DefenseArrowPlayFocusAnimation";

        public tk2dSprite m_ltSprite;

        public tk2dSprite m_lbSprite;

        public tk2dSprite m_rbSprite;

        public tk2dSprite m_rtSprite;

        public tk2dSprite m_rectSprite;

        public MeshRenderer m_range;

        public tk2dSprite m_upSprite;

		private tk2dTileMap 				mTileMap;
        private Vector2 mTileSize;
		private Vector3 mSpriteScale;
        private BaseUnit                    mUnit;
        private tk2dBaseSprite              mSprite;
        private Color                       mSpriteColor;
        private Transform mDefaultRoot;
        private Vector3 mSpriteScaleTo;

        void Awake()
        {
            // The parent at wake-up is kept so Hide can move the marker back out from under a
            // unit.
            mDefaultRoot = transform.parent;
        }

		// Use this for initialization
		void Start () 
		{
			// Tile size is cached here for ShowUI's layout, then the marker hides until a unit is
			// shown.
			mTileMap 			= Util2D.GetTileMap();
			mTileSize 	        = (Vector2)mTileMap.data.tileSize;

			gameObject.SetActive( false );
		}

		void OnDestroy()
		{}

        public void ShowBuildUI(BaseUnit unit)
        {
            ShowUI( unit );
        }

        public void Hide()
        {
            StopTweenMove();
            gameObject.SetActive(false);
            // StopTweenMove must run before mUnit is cleared, because it needs the unit to find
            // the named tweens.
            transform.parent = mDefaultRoot;
            if (mSprite)
            {
                mSprite.color = mSpriteColor;
            }
            mUnit = null;
            mSprite = null;
        }

        /// <summary>
        /// 显示移动箭头
        /// </summary>
        public void ShowMoveUI(BaseUnit unit)
        {
            ShowUI(unit);
            if (unit == null)
            {
                return;
            }
                
            PlayFocusAnimation();
            ReadyToMove();
        }

		private void ShowUI(BaseUnit unit)
		{
            if (unit == null)
            {
                Hide();
                return;
            }

            StopTweenMove();
            // Restores the previously marked unit's color before mSpriteColor is overwritten with
            // the new unit's color.
            if (mSprite)
            {
                mSprite.color = mSpriteColor;
            }
            mUnit = unit;
            mSprite = mUnit.GetComponent<tk2dBaseSprite>();
            if (mSprite == null)
            {
                // Units without a sprite on their root fall back to the current sprite of a child
                // AppearanceComponent.
                AppearanceComponent ap = mUnit.GetComponentInChildren<AppearanceComponent>();
                if (ap)
                {
                    mSprite = ap.CurrentSprite;
                }
            }
            if (mSprite == null)
            {
                UniLog.LogError("Building Prefab ERROR: " + unit + " has no tk2dBaseSprite !!!");
                return;
            }
            // The scale and color saved here are what StopTweenMove, Hide and the tweens return
            // to. The focus pulse grows to 1.2 times this scale.
            mSpriteScale = mSprite.scale;
            mSpriteScaleTo = mSpriteScale * 1.2f;
            mSpriteColor = mSprite.color;

            transform.parent = mUnit.transform;
            transform.localPosition = Vector3.zero;

            // Example: a tile width of 64 and a gridRadius of 1 put the corners at x = ±64 and
            // give the outline a scale of 64 * 3 / 364 ≈ 0.53. A negative radius counts as 0.
            int nr = Mathf.Max(0, mUnit.gridRadius);
            float x = mTileSize.x * 0.5f * (nr + 1);
            float y = mTileSize.y * 0.5f * (nr + 1);

            m_rectSprite.scale = Vector3.one * (mTileSize.x * (nr * 2 + 1) / 364);

            m_ltSprite.transform.localPosition = new Vector3(-x, y, 0);
            m_lbSprite.transform.localPosition = new Vector3(-x, -y, 0);
            m_rbSprite.transform.localPosition = new Vector3(x, -y, 0);
            m_rtSprite.transform.localPosition = new Vector3(x, y, 0);

            m_ltSprite.scale = Vector3.one * 2;
            m_lbSprite.scale = m_ltSprite.scale;
            m_rbSprite.scale = m_ltSprite.scale;
            m_rtSprite.scale = m_ltSprite.scale;

            m_upSprite.transform.gameObject.SetActive(false);

            if (unit.DefenseType == DefenseBuildingType.Atk && unit.battle.attackRange > 0)
            {
                // Example: attackRange 300 gives a scale of (3, 1.5, 1), halving the area
                // vertically. The shader also receives the raw range, plus the fade-zone range as
                // its minimum for a MortarTower and 0 otherwise.
                float rangeScale = unit.battle.attackRange * 0.01f;
                m_range.transform.localScale = new Vector3(rangeScale, rangeScale * 0.5f, 1);
                MortarTower tower = UnitManager.GetUnit(unit.gameObject) as MortarTower;
                float r2 = 0;
                if (tower)
                {
                    r2 = tower.attackFadeZoneRange;
                }
                m_range.material.SetFloat("_range", unit.battle.attackRange);
                m_range.material.SetFloat("_rangeMin", r2);
                m_range.material.SetColor("_Color", new Color(1, 1, 1, 0.4f));
                m_range.gameObject.SetActive(true);
            }
            else
            {
                m_range.gameObject.SetActive( false );
            }

            gameObject.SetActive( true );
		}

        private void StopTweenMove()
        {
            // Both named tweens live on the unit's GameObject, so they can only be stopped while
            // mUnit is set. The sprite scale is then snapped back to the saved value.
            if (mUnit)
            {
                //定位的缩小移动和颜色变化
                iTween.StopByName(mUnit.gameObject, mTweenName);
                iTween.StopByName(mUnit.gameObject, mScaleTweenName);
            }
            if (mSprite)
            {
                mSprite.scale = mSpriteScale;
            }
        }

        private void ReadyToMove()
        {
            // Loops forever in ping-pong over one second, fading the blue channel to 0 and back.
            // It ends only through StopTweenMove.
            iTween.ValueTo(mUnit.gameObject, UI_iTween.HashX(
                        "name", mTweenName,
                        "from", mSpriteColor,
                        "to", new Color(mSpriteColor.r, mSpriteColor.g, 0, mSpriteColor.a),
                        "time", 1f,
                        "looptype", iTween.LoopType.pingPong,
                        "onupdate", "OnUpdateTweenColor",
                        "onupdatetarget", gameObject
                        ));
        }

        /// <summary>
        /// iTween calls this on the marker for each update of the color tween, and it writes the
        /// color onto the unit's sprite.
        /// </summary>
        void OnUpdateTweenColor(Color value)
        {
            mSprite.color = value;
        }

        private void PlayFocusAnimation()
        {
            // This is the grow half of the pulse. Its completion callback starts the shrink under
            // the same name, so one StopByName stops either half.
            iTween.ValueTo(mUnit.gameObject, UI_iTween.HashX(
                        "name", mScaleTweenName,
                        "from", mSpriteScale,
                        "to", mSpriteScaleTo,
                        "time", 0.1F,
                        "onupdate", "OnUpdateTweenScale",
                        "onupdatetarget", gameObject,
                        "oncomplete", "OnCompleteTweenScale",
                        "oncompletetarget", gameObject
                        ));
        }

        void OnUpdateTweenScale(Vector3 value)
        {
            mSprite.scale = value;
        }

        void OnCompleteTweenScale()
        {
            iTween.ValueTo(mUnit.gameObject, UI_iTween.HashX(
                        "name", mScaleTweenName,
                        "from", mSpriteScaleTo,
                        "to", mSpriteScale,
                        "time", 0.1F,
                        "onupdate", "OnUpdateTweenScale",
                        "onupdatetarget", gameObject
                        ));
        }
	}
}
