/*
 * Plays a unit's tk2d sprite animations with facing-aware clip choice, an optional tinted shadow
 * copy, move-speed-matched playback and occlusion layer switching. RealAwake runs initComponent,
 * which caches components, sets the sorting layer, builds the shadow and fills the
 * direction-suffix table, then sets a starting facing. FrontDirectionChange unit events feed
 * onDirChangeV3, which maps the angle to a DirType; if the running clip came from playDirAni, it
 * replays that clip with the new suffix and flip at the same frame. PlayAnimation tries the exact
 * resolved name first, then directional variants, and RealUpdate reapplies speed and occlusion
 * layer each frame.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

namespace valriren
{
    [RequireComponent(typeof (tk2dSpriteAttachPoint))]
    [RequireComponent(typeof (tk2dSprite))]
    [RequireComponent(typeof (tk2dSpriteAnimator))]
    public class AnimationComponent : PvpBehaviour
    {
        public enum DirGroupType
        {
            DGT_8Dir,
            DGT_24Dir
        }

        public enum DirType
        {
            DT_east = 0,
            DT_northEast,
            DT_north,
            DT_northWest,
            DT_west,
            DT_southWest,
            DT_south,
            DT_southEast,
            DT_FullDir_0,
            DT_FullDir_1,
            DT_FullDir_2,
            DT_FullDir_3,
            DT_FullDir_4,
            DT_FullDir_5,
            DT_FullDir_6,
            DT_FullDir_7,
            DT_FullDir_8,
            DT_FullDir_9,
            DT_FullDir_10,
            DT_FullDir_11,
            DT_FullDir_12,
            DT_FullDir_13,
            DT_FullDir_14,
            DT_FullDir_15,
            DT_FullDir_16,
            DT_FullDir_17,
            DT_FullDir_18,
            DT_FullDir_19,
            DT_FullDir_20,
            DT_FullDir_21,
            DT_FullDir_22,
            DT_FullDir_23,
        }

        public AnimationComponent()
        {
          
            m_dirStrList = new SortedList();
            // Distance in local units that the shadow sits below the sprite; initShadow and
            // shadowOffsetUpdate both start from it.
            _shadowLocalBaseOffset = 70;
            m_lastAnimationName = string.Empty;
            m_currentAnimationName = string.Empty;

            // Empty delegates let AnimationStart.Invoke run without a null check.
            AnimationStart = delegate { };
            AnimationCompleted = delegate { };
            m_animationList = new SortedList<string, string>();
            m_fMoveAniSpeed = 1;
            // -1 marks the GameObject layer as not yet captured; updateOcclusionLayer reads it on
            // its first pass.
            m_layer = -1;
        }

        private static readonly string LandUnitLayerName = "UnitLand";
        private static readonly string FlyUnitLayerName = "UnitSky";
        /// <summary>
        /// Maps each DirType to the clip-name suffix that playDirAni appends; filled once by
        /// initDirList.
        /// </summary>
        private SortedList m_dirStrList;

        protected tk2dSprite _sprite;
        private tk2dSprite _spriteShadow;
        private Transform _shadowTransform;
        private tk2dSpriteAnimator _animator;
        private tk2dSpriteAnimator _animatorShadow;
        private Transform m_trs;
        private GameObject m_obj;


        private OcclusionPenetrateManager m_occlusionPrenetrateMgr;
        public float _shadowLocalBaseOffset;
        private MovePath m_movePath;

        private DirType m_currentDir = DirType.DT_east;
        public DirGroupType m_currentDirGroupType;
        /// <summary>
        /// True while the running clip was chosen by playDirAni, so direction changes replay it; an
        /// exact-name play in PlayAnimation clears it.
        /// </summary>
        protected bool m_AutoChangeDirAnimation;
        protected string m_lastAnimationName;
        /// <summary>
        /// Holds the prefix for directional clips and the full name for exact ones;
        /// OnAnimationCompleted empties it.
        /// </summary>
        public string m_currentAnimationName;

        public bool m_bNeedShadow;

        public Action<string> AnimationStart;
        public Action<string> AnimationCompleted;

        private BaseUnit m_BaseUnit;
        private string m_strUnitID;

        /// <summary>
        /// Cache from a raw animation name to its '#'-substituted form, filled by
        /// resolveAnimationName.
        /// </summary>
        private SortedList<string, string> m_animationList;

        public bool m_UseMoveSpeedChange;
        private bool m_isMoveing = false;
        public float m_fMoveAniSpeed = 1.0f;
        private int m_layer;
        protected override void RealAwake()
        {
            initComponent();
            // Starting facing before any direction event: DT_southEast in 8-direction mode,
            // DT_FullDir_20 in 24-direction mode.
            if (m_currentDirGroupType == DirGroupType.DGT_8Dir)
            {
                m_currentDir = DirType.DT_southEast;
            }
            else if (m_currentDirGroupType == DirGroupType.DGT_24Dir)
            {
                m_currentDir = DirType.DT_FullDir_20;
            }
        }

        /// <summary>
        /// BaseUnit is fetched here when still null, so the subscription does not rely on
        /// initComponent having run. OnDisable removes the handler, so each enabled period holds
        /// one subscription.
        /// </summary>
        protected override void OnEnable()
        {
            if (m_BaseUnit == null)
                m_BaseUnit = GetComponent<BaseUnit>();

            //Unit和Build才会响应方法事件
            if (m_BaseUnit)
                m_BaseUnit.UnitEventCallback += OnUnitEvent;
        }

        protected override void OnDisable()
        {
            if (m_BaseUnit)
                m_BaseUnit.UnitEventCallback -= OnUnitEvent;
        }

        /// <summary>
        /// Only FrontDirectionChange is handled, and its eventData[0] must hold a boxed Vector3 or
        /// the cast throws.
        /// </summary>
        private void OnUnitEvent(UnitEventInfo eventInfo)
        {
            if (eventInfo.unitEvent == UnitEvent.FrontDirectionChange)
            {
                Vector3 v3 = (Vector3)eventInfo.eventData[0];
                onDirChangeV3(v3);
            }
        }
        #region 初始化

        /// <summary>
        /// A shadow needs both a BaseUnit and the m_bNeedShadow flag.
        /// </summary>
        private bool needShadow()
        {
            if (null == m_BaseUnit)
                return false;
            return m_bNeedShadow;
        }

        /// <summary>
        /// Order matters here. _sprite and _animator are cached before initLayer and initShadow use
        /// them, and initLayer sets the sprite's sorting layer and order before initShadow copies
        /// them. A second call would throw on initDirList's duplicate keys and subscribe the
        /// animator callbacks again.
        /// </summary>
        public void initComponent()
        {
            _sprite = GetComponent<tk2dSprite>();
            _animator = GetComponent<tk2dSpriteAnimator>();
            m_BaseUnit = GetComponent<BaseUnit>();
            m_movePath = GetComponent<MovePath>();

            m_trs = transform;
            m_obj = gameObject;
            m_occlusionPrenetrateMgr = LevelSingleton<OcclusionPenetrateManager>.Instance;
            if (null == m_occlusionPrenetrateMgr)
                UniLog.LogWarning("~~~~~~~~~~~~~~~ prenetrateMgr is null ");

            if (null != m_BaseUnit)
            {
                m_strUnitID = m_BaseUnit.id;
                initLayer();
                initShadow();
            }

            _animator.AnimationCompleted += OnAnimationCompleted;
            _animator.AnimationEventTriggered += OnAnimationEventTriggered;
            initDirList();
        }

        /// <summary>
        /// Only Unit instances are handled. Flying units get the sky sorting layer and an order
        /// from PseudoRandom.Range(1, 100); ground units keep their order and get the land layer.
        /// </summary>
        private void initLayer()
        {
            if (!(m_BaseUnit is Unit))
                return;

            if (m_BaseUnit.isFlyUnit)
            {
                _sprite.SortingOrder = PseudoRandom.Range(1, 100);
                _sprite.GetComponent<Renderer>().sortingLayerName = FlyUnitLayerName;
            }
            else
            {
                _sprite.GetComponent<Renderer>().sortingLayerName = LandUnitLayerName;
            }
        }



        /// <summary>
        /// Builds a child GameObject _shadowLocalBaseOffset below the sprite (local y -70 by
        /// default), drawn one sorting order behind it on the same sorting layer. Its own animator
        /// shares the main library, collection and scale, so playShadowAni can play clips by the
        /// same names.
        /// </summary>
        private void initShadow()
        {
            if (!needShadow())
                return;

            GameObject shadowObj = new GameObject();
            shadowObj.name = "ShadowObj";
            _shadowTransform = shadowObj.transform;
            _shadowTransform.parent = transform;
            _shadowTransform.localPosition = new Vector3(0.0f, -_shadowLocalBaseOffset, 0.0f);
            _spriteShadow = shadowObj.AddComponent<tk2dSprite>();
            updateShadowOrder();
            _spriteShadow.GetComponent<Renderer>().sortingLayerName = _sprite.GetComponent<Renderer>().sortingLayerName;

            //添加选中时候的阴影显示
            if (null != m_BaseUnit.selectUI)
            {
                m_BaseUnit.selectUI.SetSortingLayer(_sprite.GetComponent<Renderer>().sortingLayerName);
            }

            // Shadow tint: blue channel zeroed and alpha 0.4.
            Color curColor = _spriteShadow.color;
            curColor.b = 0;
            curColor.a = 0.4f;
            _spriteShadow.color = curColor;

            //添加阴影animator
            _animatorShadow = shadowObj.AddComponent<tk2dSpriteAnimator>();

            _animatorShadow.bShadowAnim = true;
            _animatorShadow.Library = _animator.Library;

            _spriteShadow.Collection = _sprite.Collection;
            _spriteShadow.scale = _sprite.scale;
        }
        #endregion 初始化

        /// <summary>
        /// Lowers the shadow further by the flying offset: with base 70 and skyUnitFloatOffset 30,
        /// the shadow sits at local y -100. Does nothing when no shadow was built.
        /// </summary>
        public void shadowOffsetUpdate(float skyUnitFloatOffset)
        {
            if (!needShadow())
                return;
            _shadowTransform.localPosition = new Vector3(0.0f, -_shadowLocalBaseOffset - skyUnitFloatOffset, 0.0f);
        }

        /// <summary>
        /// m_fMoveAniSpeed times the MovePath speed parameter, clamped to [0.02, 100]. For example,
        /// 1.5 × 2 gives 3, and a product of 0 gives 0.02; without a MovePath the speed is 1.
        /// </summary>
        protected float moveAnimationDynamicSpeed
        {
            get
            {
                if (m_movePath == null) return 1;
                return Mathf.Clamp(m_fMoveAniSpeed * m_movePath.getSpeedParam(), 0.02f, 100);
            }
        }

        /// <summary>
        /// This and endMoveSpeed act only when m_UseMoveSpeedChange is set. They flip m_isMoveing
        /// and apply the speed at once; updateMathingMoveSpeed then reapplies it every frame, so
        /// path speed changes carry into the animation.
        /// </summary>
        public void beginMatchingMoveSpeed()
        {
            if (!m_UseMoveSpeedChange)
                return;
            m_isMoveing = true;
            if (_animator != null)
            {
                _animator.speedParam = moveAnimationDynamicSpeed;
            }
        }

        public void endMoveSpeed()
        {
            if (!m_UseMoveSpeedChange)
                return;
            m_isMoveing = false;
            if (_animator != null)
            {
                _animator.speedParam = 1;
            }
        }

        private void updateMathingMoveSpeed()
        {
            if (!m_UseMoveSpeedChange)
                return;
            if (m_isMoveing)
            {
                _animator.speedParam = moveAnimationDynamicSpeed;
            }
            else
            {
                _animator.speedParam = 1;
            }
        }

        protected override void RealUpdate()
        {
            updateMathingMoveSpeed();//    动态匹配

            updateOcclusionLayer();
        }

        #region ShadowFunction

        /// <summary>
        /// Keeps the shadow one order behind the sprite, e.g. sprite order 37 gives shadow 36; it
        /// is called from initShadow.
        /// </summary>
        private void updateShadowOrder()
        {
            if (null == _spriteShadow)
                return;
            _spriteShadow.SortingOrder = _sprite.SortingOrder - 1;
        }

        #endregion ShadowFunction





        /// <summary>
        /// Applies only to ground, non-building units when the occlusion manager exists. The layer
        /// is captured on first use, then switched from 10 to 19 while getMask at the unit's
        /// position is above zero, and back to 10 when it is zero. A unit on any other layer is
        /// left alone.
        /// </summary>
        private void updateOcclusionLayer()
        {
            if (null == m_BaseUnit)
                return;
            if (null == m_occlusionPrenetrateMgr)
                return;
            if (m_BaseUnit is Building)
                return;

            if (m_BaseUnit.isFlyUnit)
                return;

            //第一次获取本层
            if (m_layer == 0 || m_layer == -1)
            {
                m_layer = m_obj.layer;
            }

            if (0 < m_occlusionPrenetrateMgr.getMask(m_trs.position) && m_layer == 10)
            {
                m_layer = 19;
                m_obj.layer = m_layer;
            }
            else if (m_occlusionPrenetrateMgr.getMask(m_trs.position) == 0 && m_layer == 19)
            {
                m_layer = 10;
                m_obj.layer = m_layer;
            }
        }


        /// <summary>
        /// Takes an angle directly; otherwise it works like onDirChangeV3. Nothing happens unless
        /// the angle lands in a different DirType. A directional clip is then replayed with force
        /// and at the same frame, so the motion continues under the new facing.
        /// </summary>
        public void onDirChange(float angle)
        {
            DirType newDirType = getDirTypeByAngle(angle);
            if (m_currentDir == newDirType)
            {
                return;
            }

            m_currentDir = newDirType;
            if (m_AutoChangeDirAnimation)
                playDirAni(m_currentAnimationName, true, true);
        }


        public virtual void onDirChangeV3(Vector3 V3Angle)
        {
            float angle = MovePath.getAngleFormDir(V3Angle);
            DirType newDirType = getDirTypeByAngle(angle);
            if (m_currentDir == newDirType)
            {
                return;
            }

            m_currentDir = newDirType;

            if (m_AutoChangeDirAnimation)
                playDirAni(m_currentAnimationName, true, true);
        }

        /// <summary>
        /// 8-direction mode cuts the circle into 22.5° slices, folds slice 15 into 0 with % 15 and
        /// halves rounding up, so each DirType spans 45° around a multiple of 45°: 100° → slice 4 →
        /// 2 (north), 337° → 14 → 7 (south-east), 340° → 15 → 0 (east). 24-direction mode uses 7.5°
        /// slices and % 47: 100° → 13 → FullDir_7, 352° → 46 → FullDir_23, 356° → 47 → 0 →
        /// FullDir_0. Any other group type gives DT_east.
        /// </summary>
        private DirType getDirTypeByAngle(float angle)
        {
            if (m_currentDirGroupType == DirGroupType.DGT_8Dir)
            {
                int Angle30 = Mathf.FloorToInt(angle / 22.5f);
                Angle30 = Angle30 % (15);
                int dirBase = Mathf.FloorToInt((Angle30 + 1) / 2.0f);

                return (DirType)((int)DirType.DT_east + dirBase);
            }
            else if (m_currentDirGroupType == DirGroupType.DGT_24Dir)
            {
                int Angle15 = Mathf.FloorToInt(angle / 7.5f);
                Angle15 = Angle15 % (47);
                int dirBase = Mathf.FloorToInt((Angle15 + 1) / 2.0f);

                return (DirType)((int)DirType.DT_FullDir_0 + dirBase);
            }

            return DirType.DT_east;
        }

        #region 动画播放与组织

        /// <summary>
        /// 8-direction suffixes reuse the western clips for eastern facings (east → _W, north-east
        /// → _NW, south-east → _SW), which playDirAni mirrors with FlipX. 24-direction suffixes
        /// rise from _6 to _12, fall to _0, then rise to _5, so clips _0 to _12 serve all 24
        /// facings; a mirrored pair such as FullDir_5 and FullDir_7 shares _11.
        /// </summary>
        private void initDirList()
        {
            m_dirStrList.Add(DirType.DT_east, "_W");
            m_dirStrList.Add(DirType.DT_south, "_S");
            m_dirStrList.Add(DirType.DT_west, "_W");
            m_dirStrList.Add(DirType.DT_north, "_N");
            m_dirStrList.Add(DirType.DT_northEast, "_NW");
            m_dirStrList.Add(DirType.DT_southEast, "_SW");
            m_dirStrList.Add(DirType.DT_northWest, "_NW");
            m_dirStrList.Add(DirType.DT_southWest, "_SW");

            //固定朝向
            m_dirStrList.Add(DirType.DT_FullDir_0, "_6");
            m_dirStrList.Add(DirType.DT_FullDir_1, "_7");
            m_dirStrList.Add(DirType.DT_FullDir_2, "_8");
            m_dirStrList.Add(DirType.DT_FullDir_3, "_9");
            m_dirStrList.Add(DirType.DT_FullDir_4, "_10");
            m_dirStrList.Add(DirType.DT_FullDir_5, "_11");
            m_dirStrList.Add(DirType.DT_FullDir_6, "_12");
            m_dirStrList.Add(DirType.DT_FullDir_7, "_11");
            m_dirStrList.Add(DirType.DT_FullDir_8, "_10");
            m_dirStrList.Add(DirType.DT_FullDir_9, "_9");
            m_dirStrList.Add(DirType.DT_FullDir_10, "_8");
            m_dirStrList.Add(DirType.DT_FullDir_11, "_7");
            m_dirStrList.Add(DirType.DT_FullDir_12, "_6");
            m_dirStrList.Add(DirType.DT_FullDir_13, "_5");
            m_dirStrList.Add(DirType.DT_FullDir_14, "_4");
            m_dirStrList.Add(DirType.DT_FullDir_15, "_3");
            m_dirStrList.Add(DirType.DT_FullDir_16, "_2");
            m_dirStrList.Add(DirType.DT_FullDir_17, "_1");
            m_dirStrList.Add(DirType.DT_FullDir_18, "_0");
            m_dirStrList.Add(DirType.DT_FullDir_19, "_1");
            m_dirStrList.Add(DirType.DT_FullDir_20, "_2");
            m_dirStrList.Add(DirType.DT_FullDir_21, "_3");
            m_dirStrList.Add(DirType.DT_FullDir_22, "_4");
            m_dirStrList.Add(DirType.DT_FullDir_23, "_5");
        }

        /// <summary>
        /// Returns the cached result if present. Otherwise it replaces every '#' with the unit id,
        /// e.g. '#_attack' for id 'u3' becomes 'u3_attack', and stores the result under the raw
        /// name.
        /// </summary>
        private string resolveAnimationName(string animationName)
        {
            string resolvedName;
            if (m_animationList.TryGetValue(animationName, out resolvedName))
            {
                return resolvedName;
            }

            resolvedName = string.Copy(animationName);

            resolvedName = resolvedName.Replace("#", m_strUnitID);

            m_animationList.Add(animationName, resolvedName);
            return resolvedName;
        }

        public void StopAnimation()
        {
            if (_animator)
                _animator.Stop();
        }

        /// <summary>
        /// Maps the UnitAnimation to a clip name through BaseUnit.GetAnimationClip; does nothing
        /// without a BaseUnit.
        /// </summary>
        public virtual void PlayAnimation(UnitAnimation unitAni)
        {
            if (m_BaseUnit)
            {
                PlayAnimation(m_BaseUnit.GetAnimationClip(unitAni), null);
            }
        }

        /// <summary>
        /// A non-null library that differs from the current one replaces it first. A clip matching
        /// the resolved name exactly plays directly and stops direction-following. Otherwise the
        /// name becomes a prefix for playDirAni, which tries the facing suffix and then the bare
        /// name; if both are missing, an error is logged.
        /// </summary>
        public void PlayAnimation(string animationName, tk2dSpriteAnimation library = null)
        {
            if (null == _animator || string.IsNullOrEmpty(animationName))
                return;

            if (library != null && library != _animator.Library)
            {
                _animator.Library = library;
            }
            animationName = resolveAnimationName(animationName);
            var expectedClip = _animator.GetClipByName(animationName);
            if (expectedClip == null)
            {
                if (!playDirAni(animationName))
                    UniLog.LogError(gameObject.name + "| play animation error ! no animtion named: " + animationName +
                                    "or any other dir '" + animationName + "_XX' else ");
            }
            else
            {
                // The same exact clip is not restarted while it is still playing. Once it
                // completes, OnAnimationCompleted clears the name, so the next call replays it.
                if (m_currentAnimationName.CompareTo(animationName) == 0 && _animator.Playing)
                    return;

                m_currentAnimationName = animationName;

                m_AutoChangeDirAnimation = false;
                _animator.Play(expectedClip);
                AnimationStart.Invoke(expectedClip.name);

                playShadowAni(expectedClip.name);
            }
        }

        private void playShadowAni(string animationName)
        {
            if (null != _animatorShadow)
                _animatorShadow.Play(animationName);
        }

        /// <summary>
        /// Without force, a request for the prefix already current returns true without restarting,
        /// so repeated calls leave a running directional clip alone; direction changes pass force.
        /// </summary>
        private bool playDirAni(string aniPre, bool force = false, bool sameFrame = false)
        {
            if (!force && m_currentAnimationName.CompareTo(aniPre) == 0)
                return true;

            if (aniPre.Length == 0)
                return false;

            //根据方向确定翻转问题
            bool flipX = false;
            DirType curDir = m_currentDir;

            // In 8-direction mode, east, north-east and south-east (0, 1, 7) flip because their
            // suffixes name western clips. In 24-direction mode, enum values 8–13 and 27–31
            // (FullDir_0–5 and FullDir_19–23) flip, and FullDir_6–18 play unflipped.
            if (m_currentDirGroupType == DirGroupType.DGT_8Dir)
            {
                if ((0 <= (int)m_currentDir && 2 > (int)m_currentDir) || 6 < (int)m_currentDir)
                    flipX = true;
            }
            else if (m_currentDirGroupType == DirGroupType.DGT_24Dir)
            {
                if ((8 <= (int)m_currentDir && 14 > (int)m_currentDir) || 26 < (int)m_currentDir)
                    flipX = true;
            }

            if (flipX != _sprite.FlipX)
            {
                _sprite.FlipX = flipX;
                if (null != _spriteShadow)
                    _spriteShadow.FlipX = flipX;
            }

            return playDirAni(aniPre, curDir, sameFrame);
        }

        /// <summary>
        /// Tries prefix plus suffix first, e.g. 'walk' facing DT_southEast asks for 'walk_SW' drawn
        /// flipped, then the bare 'walk'. The prefix, not the clip name, is stored so later facing
        /// changes and repeated calls compare prefixes.
        /// </summary>
        private bool playDirAni(string pre, DirType dir, bool sameFrame)
        {
            var dirStr = pre + m_dirStrList[dir];

            var clip = _animator.GetClipByName(dirStr);

            if (clip == null)
            {
                clip = _animator.GetClipByName(pre);
                if (clip == null)
                {
                    return false;
                }
            }

            m_currentAnimationName = pre;

            m_AutoChangeDirAnimation = true;

            // With sameFrame, the new clip continues at the old frame only if that frame is past 0
            // and exists in the new clip. For example, frame 5 going into a 4-frame clip restarts
            // from the beginning.
            int currentFrame = _animator.CurrentClip != null ? _animator.CurrentFrame : 0;
            if (sameFrame && currentFrame > 0 && clip.frames.Length > (currentFrame))
            {
                _animator.PlayFromFrame(clip, currentFrame);
            }
            else
            {
                _animator.Play(clip);
            }


            // AnimationStart receives the full clip name, while AnimationCompleted later reports
            // the stored prefix.
            AnimationStart.Invoke(clip.name);

            playShadowAni(clip.name);

            return true;
        }

        #endregion

        #region Event
        /// <summary>
        /// ActionAnimationCompletedCallback fires when a clip completes;
        /// ActionAnimationReleaseCallback fires on frame events whose eventInt is 0 or passes the
        /// attack trigger test.
        /// </summary>
        public Action ActionAnimationCompletedCallback;
        public Action ActionAnimationReleaseCallback;
        /// <summary>
        /// The completion callback runs first. The current name then moves to m_lastAnimationName
        /// and goes to AnimationCompleted, and is finally cleared so the same animation can start
        /// again.
        /// </summary>
        private void OnAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
        {
            if (ActionAnimationCompletedCallback != null)
            {
                ActionAnimationCompletedCallback();
            }
            m_lastAnimationName = m_currentAnimationName;

            if (AnimationCompleted != null)
                AnimationCompleted(m_lastAnimationName);
            m_currentAnimationName = string.Empty;
        }

        private void OnAnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip currentClip, int currentFrame)
        {
            int eventID = currentClip.frames[currentFrame].eventInt;
            if (eventID == 0 ||
                modtk2dSpriteAnimationUtils.TestTriggerType(modtk2dSpriteAnimationUtils.TriggerTypeMask.TT_Attack, eventID))
            {
                if (ActionAnimationReleaseCallback != null)
                {
                    ActionAnimationReleaseCallback();
                }
            }
        }

        #endregion //事件回调

        /// <summary>
        /// Reports Once when there is no animator or clip, and the setter is ignored in that case;
        /// otherwise the setter changes the current clip's wrap mode.
        /// </summary>
        public tk2dSpriteAnimationClip.WrapMode currentClipWrapMode
        {
            get
            {
                if (_animator != null && _animator.CurrentClip != null)
                    return _animator.CurrentClip.wrapMode;
                return tk2dSpriteAnimationClip.WrapMode.Once;
            }

            set
            {
                if (_animator != null && _animator.CurrentClip != null)
                    _animator.CurrentClip.wrapMode = value;
            }
        }

        public tk2dSpriteAnimationClip currentClip
        {
            get
            {
                return _animator != null ? _animator.CurrentClip : null;
            }
        }  
    }
}
