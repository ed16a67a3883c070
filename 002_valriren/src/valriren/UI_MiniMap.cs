/*
 * Draws a minimap of the level: a texture coloured by obstacles and reachability, a fog-of-war
 * material over it, a frame for the camera view, and icons for units, buildings, hints, triggers
 * and target areas. On the first Update, Init fits the level's aspect ratio into the background
 * sprite through CalcVectors, bakes the terrain texture and places markers for the put-in areas.
 * Later Updates recompute the scale when the camera's target resolution changes, attach the fog
 * material once the fog system is available, refresh icons every half second and move the camera
 * frame. World positions map to minimap pixels by subtracting a camera rectangle's centre and
 * multiplying by the content-to-world size ratio, and dragging or pressing on the map applies the
 * inverse mapping to glide the camera there. Icons live in one dictionary keyed by instance ID;
 * Add subscribes to the owner's removal event, and Remove destroys the icon and unsubscribes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
	public class UI_MiniMap : MonoBehaviour
	{
        #region Data
		/// <summary>
		/// Side length in minimap pixels of a unit icon; BUINDING_SIZE is the same for buildings.
		/// Both are also the margin by which LocalPosInMiniMap clamps an icon inside the content.
		/// </summary>
		private const int UNIT_SIZE = 4;
        private const int BUINDING_SIZE = 8;
		public Transform m_pauseBtnTrans = null;
		public UISprite m_LTSprite = null;	// left-top title
		public UISprite m_bgSprite = null;	// background

        /// <summary>
        /// Pixel colours for the baked terrain: mUnuseAreaColor for ground no put-in area can reach
        /// and for the side margins, mUnwalkableColor for obstacles, and mWalkableColor for
        /// reachable ground and the dashes drawn in the margins.
        /// </summary>
        public UnityEngine.Color mUnuseAreaColor = UnityEngine.Color.white;
        public UnityEngine.Color mUnwalkableColor = UnityEngine.Color.white;
        public UnityEngine.Color mWalkableColor = UnityEngine.Color.white;

		// camera Rect location in minimap
		public UISprite m_cameraRect = null;
		/// <summary>
		/// Parent of unit icons, hint icons and put-in markers; Init copies m_StaticRoot's position
		/// and this object's scale onto it.
		/// </summary>
		public Transform	m_DynamicRoot = null;
		/// <summary>
		/// Parent of building icons made by CreateIcon.
		/// </summary>
		public Transform	m_StaticRoot = null;

		// texture the walkable map is drawn into
		public UITexture m_graphTexture = null;
        #endregion

        #region Runtime Data

        CameraController mCacheCC;
		Rect mTk2dWorldRect = new Rect();	// all the logic/tk2d world rect
		Vector2 mTk2dWorldLB = new Vector2();	// world left-bottom position
		Vector2 mTk2dWorldSize = new Vector2();	// world size

		Vector2 mTk2dToUIFactor = new Vector2();	// factor for translate distance in tk2dWorld(3d) to miniMap(2d).
		/// <summary>
		/// Its centre is the world point that LocalPosInMiniMap maps to the minimap origin; it is
		/// read only in CalcVectors.
		/// </summary>
		Rect mTk2dTarRect = new Rect();	// camera rect in logic world

		Vector2 mUISize = new Vector2();
        /// <summary>
        /// Returns the background sprite size set in CalcVectors, not mUISize.
        /// </summary>
        public Vector2 size
        {
            get { return mMiniSize; } set { mMiniSize = value; }
        }

        /// <summary>
        /// Inverse of mTk2dToUIFactor, giving world units per minimap pixel; Drag uses it to turn a
        /// point on the map back into a camera target.
        /// </summary>
        Vector2 mUIToTk2dFactor = new Vector2();

        Vector2 mMiniSize = new Vector2(); //Miniground sprite size, taken from the background sprite

        public Vector2 ContentSize
        {
            get { return mMiniMapContentSize; } set { mMiniMapContentSize = value; }
        }
        public Vector3 ContentCenter
        {
            get { return contentRoot.localPosition; }
        }

        public Rect ContentRect
        {
            get { return mMiniMapContentRect;}
        }

        public Transform contentRoot
        {
            get { return m_graphTexture.transform; }
        }

        public Transform buildingRoot
        {
            get { return m_StaticRoot.transform; }
        }

        public Transform unitRoot
        {
            get { return m_DynamicRoot.transform; }
        }

        /// <summary>
        /// Same transform as unitRoot.
        /// </summary>
        public Transform dynamicRoot
        {
            get { return m_DynamicRoot.transform; }
        }

        Vector3 mColliderSize = new Vector3(); //Miniground size (sprite contents the playing ground)
        Vector2 mMiniMapContentSize = new Vector2();
        /// <summary>
        /// Centred on the origin with the content's size, so its minimum corner is minus half the
        /// size; LocalPosInMiniMap clamps icons into it.
        /// </summary>
        Rect mMiniMapContentRect = new Rect();	// miniMap's rect

        void Awake()
        {
        }

        /// <summary>
        /// Only caches references; the layout waits for Init on the first Update.
        /// </summary>
        void Start()
        {
            bInit = false;
            mPlayer = PlayerManager.localPlayer;
            mCacheCC = CameraController.instance;
        }

		Player mPlayer = null;
		private bool bInit = false;

		/// <summary>
		/// Starts at zero, so the first Update after Init recomputes the layout again whenever the
		/// camera reports a non-zero target resolution.
		/// </summary>
		Vector2 mLastResolution = new Vector2();

        /// <summary>
        /// Runs once. CalcVectors must come first because the texture is sized from the background
        /// sprite and the baked region from the content size. Later resolution changes rescale the
        /// mapping but never rebake the texture.
        /// </summary>
        void Init()
        {
            if (bInit)
                return;

            CalcVectors();

            m_graphTexture.SetDimensions(Mathf.CeilToInt(mMiniSize.x), Mathf.CeilToInt(mMiniSize.y));

			CreateTexture(m_graphTexture.width, m_graphTexture.height, Mathf.CeilToInt(mMiniMapContentSize.x), Mathf.CeilToInt(mMiniMapContentSize.y));

			InitTeamPutInIcon();

            // Puts both icon roots at the same position and gives the dynamic root this object's
            // scale, so icons under either root are placed in the same space.
            m_DynamicRoot.position = m_StaticRoot.position;
			m_DynamicRoot.localScale = transform.localScale;

            UniLog.LogWarningFormat("minimap.localposition:{0}, size:{1}, ContentSize:{2}, ContentCenter:{3}, ContentRect:{4}, DynamicRoot.pos:{5}",
                transform.localPosition, size, ContentSize, ContentCenter, ContentRect, m_DynamicRoot.localPosition);

            bInit = true;
        }

		/// <summary>
		/// Dynamic icons are shown and hidden together with the minimap.
		/// </summary>
		void OnEnable(){
			m_DynamicRoot.gameObject.SetActive (true);
		}

		void OnDisable(){
			m_DynamicRoot.gameObject.SetActive (false);
		}

        // call it per frame
		void Update()
        {
            // Init does nothing after its first call. The layout is refreshed before the fog,
            // icons and camera frame, because all of them are placed with its factors.
            Init();

            if (mCacheCC == null)
                return;

            if (mLastResolution != mCacheCC.TargetResolution)
            {
                CalcVectors();
                mLastResolution = mCacheCC.TargetResolution;
            }

            InitInUpdate();

            DrawDynamic();

            DrawCameraSight();
        }

        void OnDestroy()
        {
            mGraphTex = null;
        }

		void ResetLocalX(Transform t, float x){
			Vector3 _vt = t.localPosition;
			_vt.x = x;
			t.localPosition = _vt;
		}

        /// <summary>
        /// Fits the world rectangle into the background sprite while keeping its aspect ratio, then
        /// derives both scale factors. Example: a 200×100 world (ratio 0.5) in a 100×100 background
        /// (ratio 1) takes the else branch, giving content 100×50, content rect (-50,-25,100,50)
        /// and a world-to-minimap factor of 0.5 on both axes; a 100×200 world instead gives content
        /// 50×100.
        /// </summary>
        void CalcVectors()
        {
            if (mCacheCC == null)
                return;

			mTk2dWorldRect = mCacheCC.NativeSceneRect;
			mTk2dWorldLB = mTk2dWorldRect.min;
			mTk2dWorldSize = mTk2dWorldRect.size;
			size = new Vector2(m_bgSprite.width, m_bgSprite.height);
            // Offsets the texture root by half the background size on each axis and keeps its z.
            contentRoot.localPosition = new UnityEngine.Vector3( -size.x * 0.5f, -size.y * 0.5f, ContentCenter.z);

            float rateTk2d = mTk2dWorldSize.y / mTk2dWorldSize.x;
            float rateUI = size.y / size.x;		// height / width, check it out, because the coord sys is left-bottom, Rect(xMin, yMin, width, height)

            // A relatively taller world fills the height and is narrowed; otherwise it fills the
            // width and its height is scaled down.
            if (rateTk2d > rateUI)
            {
                ContentSize = new Vector2(m_bgSprite.height / rateTk2d, m_bgSprite.height);
            }
            else
            {
                ContentSize = new Vector2(m_bgSprite.width, rateTk2d * m_bgSprite.width);
            }

            mMiniMapContentRect = new UnityEngine.Rect(-mMiniMapContentSize.x / 2, -mMiniMapContentSize.y / 2, mMiniMapContentSize.x, mMiniMapContentSize.y);

			// calc factors
			mUISize = ContentSize;
			mUIToTk2dFactor.x = mTk2dWorldSize.x / mUISize.x;
			mUIToTk2dFactor.y = mTk2dWorldSize.y / mUISize.y;

			// The minimap origin is the centre of this camera rectangle, not the centre of the
			// world rectangle.
			mTk2dTarRect = mCacheCC.CameraRect;
			mTk2dToUIFactor.x = mUISize.x / mTk2dWorldSize.x;
			// Both factors divide by the world size, so x and y scale the same way as the map.
			// LocalPosInMiniMap depends on both factors.
			mTk2dToUIFactor.y = mUISize.y / mTk2dWorldSize.y;
        }

		bool mHasFog = false;
		/// <summary>
		/// Builds the fog material once, retrying every frame until the fog system and its texture
		/// exist. The shader is given the baked terrain as _MainTex and the fog texture as
		/// _FogOfWarTex.
		/// </summary>
		void InitInUpdate(){
			if (mHasFog)
				return;

			if (LevelSingleton<FOWSystem>.Instance == null)
				return;

			Texture2D tex2d = LevelSingleton<FOWSystem>.Instance.texture0;
			if (tex2d){		// settings in update to ensure LevelSingleton<FOWSystem>.Instance.worldSize inited.
				Material _mat = new Material(Shader.Find("ZenneRex/Shader_MiniMap"));
				if (null == _mat)
					return;
				_mat.name = "miniMap test material ";

				_mat.SetTexture("_FogOfWarTex", tex2d);
				_mat.SetTexture("_MainTex", mGraphTex);
					
				Rect rect = mCacheCC.CameraRenderRect;
				int worldSize = LevelSingleton<FOWSystem>.Instance.worldSize;
				// Maps the camera render rect into the fog texture's 0..1 space, where world
				// -worldSize/2 is 0. Example: worldSize 100 with rect min (-40,-30) and size 80×60
				// gives scale (0.8,0.6) and offset (0.1,0.2).
				Vector2 scale = new Vector2(rect.width / worldSize, rect.height / worldSize);
				_mat.SetTextureScale("_FogOfWarTex", scale);

				mFogOffset = (rect.min + Vector2.one * worldSize * 0.5f) / worldSize;
				_mat.SetTextureOffset("_FogOfWarTex", mFogOffset);
				m_graphTexture.material = _mat;

				mHasFog = true;
			}


        }
		Vector2 mFogOffset = Vector2.zero;

		/// <summary>
		/// Sizes and places the camera frame in content pixels, using the render rect as the world
		/// extent. Example: a render rect 2000 wide with content 100 wide gives fx 0.05, so a
		/// 960-wide native resolution becomes a 48-pixel frame, and a camera 400 units right of the
		/// rect centre sits at x 20.
		/// </summary>
		void DrawCameraSight(){
			Vector2 tk2dCamSize = mCacheCC.NativeResolution;
			Rect tk2dRect = mCacheCC.CameraRenderRect;
			float fx = mUISize.x / tk2dRect.size.x;
			float fy = mUISize.y / tk2dRect.size.y;

			tk2dCamSize.x *= fx;
			tk2dCamSize.y *= fy;

            Vector3 localPos = UnityEngine.Vector3.zero;

            localPos.x = (mCacheCC.transform.position.x - tk2dRect.center.x) * fx;
            localPos.y = (mCacheCC.transform.position.y - tk2dRect.center.y) * fy;

            m_cameraRect.transform.localPosition = localPos;

            m_cameraRect.SetDimensions(Mathf.CeilToInt(tk2dCamSize.x), Mathf.CeilToInt(tk2dCamSize.y));
		}

        /// <summary>
        /// The texture covers the whole background; only the centred contentW × contentH region is
        /// baked from the level, and the rest becomes margin.
        /// </summary>
        void CreateTexture(int w, int h, int contentW, int contentH)
        {
            if (mGraphTex)
            {
                mGraphTex = null;
            }
			
			mGraphTex = new Texture2D(w, h);
			UpdateTexture(mGraphTex, contentW, contentH);

            m_graphTexture.mainTexture = mGraphTex;
        }

		Texture2D mGraphTex = null;
        UnityEngine.Vector3 mFromPos = new UnityEngine.Vector3();
        UnityEngine.Vector3 mToPos = new UnityEngine.Vector3();
		bool mDragging = false;

		/// <summary>
		/// Logs an error and returns null when no UI_TeamPutInManager exists, which makes
		/// UpdateTexture skip the bake.
		/// </summary>
		List<UnityEngine.Vector3> GetPutInAreas(){
			UI_TeamPutInManager mgr = FindObjectOfType<UI_TeamPutInManager>();
			if (mgr) {
				return mgr.Areas(PlayerManager.localPlayer.playerTagStr);
			}

			UniLog.LogError("****************** UI_TeamPutInArea NOT FOUND !!!");
			return null;
		}

		/// <summary>
		/// Writes one pixel per world sample and uploads the result with Apply. With no rhombus
		/// graph only Apply runs, and with no put-in areas it returns before Apply.
		/// </summary>
		void UpdateTexture(Texture2D texture, int contentW, int contentH){

			RhombusGridGraph grid = AstarUtil.GetRhomGraph ();
			if (grid != null) {

                List<UnityEngine.Vector3> listValidPos = GetPutInAreas();
                if (listValidPos == null)
                {
                    UniLog.LogError("No Put in Area FOUND!");
                    return;
                }

                //添加红蓝区域试验功能
                bool valid = false;

				tk2dTileMap tilemap = grid.tileMap;
				int wtex = texture.width;
				int htex = texture.height;

                // The margins centre the content. Example: a 100-wide texture with 50-wide content
                // gives deltaX 25, so x runs 0..49 and is written at 25..74; integer division
                // drops an odd pixel.
                int deltaX = Mathf.Max(0, (wtex - contentW) / 2);
                int deltaY = Mathf.Max(0, (htex - contentH) / 2);
				
                for (int x = 0, maxx = wtex - deltaX * 2; x < maxx; ++x) {
					for (int y = 0, maxy = htex - deltaY * 2; y < maxy; ++y) {
						//calc tk2d world position
						float posX = mTk2dWorldSize.x * x / maxx + mTk2dWorldLB.x;
						float posY = mTk2dWorldSize.y * y / maxy + mTk2dWorldLB.y;
						// Each sample lies at the lower-left of its pixel's world cell. Example: a
						// 200-wide world starting at -100 with maxx 50 samples column 10 at x =
						// -60.
						Vector3 worldPos = new Vector3(posX, posY, 0);
						
						bool inRect = mTk2dWorldRect.Contains(worldPos);
						if (inRect) {
							// Obstacles are unwalkable. Other ground counts as walkable only if
							// the graph reports it reachable from at least one put-in area, so
							// each pixel can cost one reachability query per area.
							if (tilemap.IsObstacle(worldPos)) {
								texture.SetPixel(x + deltaX, y + deltaY, mUnwalkableColor);
							} else {
                                //将地图区域分为空，红，蓝的区域
                                valid = false;
                                for(int k = 0, validCount = listValidPos.Count; k < validCount; ++k)
                                if (grid.isReachable(listValidPos[k], worldPos))
                                {
                                    texture.SetPixel(x + deltaX, y + deltaY, mWalkableColor);
                                    valid = true;
                                    break;
                                }
                                if (!valid)
                                {
                                    texture.SetPixel(x + deltaX, y + deltaY, mUnuseAreaColor);
                                }

							}
						} else {
							// Samples outside the world rectangle keep the texture's initial
							// colour and are only logged.
							UniLog.Log(x + "," + y);
						}
					}
				}

                //! striped region of left, right
                if (deltaY <= 0)
                {
                    //! top & bottom region fill
                    for (int y =deltaY, maxy = htex - deltaY; y < maxy; ++y)
                    {
                        // deltaY is clamped at zero, so this branch means the content fills the
                        // full height. For every row, columns 0..deltaX and their mirrors at wtex
                        // - x are filled with the unused colour.
                        for (int x = 0, maxx = deltaX; x <= maxx; ++x)
                        {
                            texture.SetPixel(x, y, mUnuseAreaColor);
                            texture.SetPixel(wtex - x, y, mUnuseAreaColor);
                        }
                    }

                    // Draws two-pixel-wide walkable dashes along the inner edges of both margins,
                    // 16 rows on and 16 off; the loop variable steps over rows despite its name,
                    // and Mathf.Min keeps the last dash from running past htex - deltaY.
                    int width = 32;
                    //! gen some valid path
                    for (int x = deltaY, maxx = htex - deltaY; x < maxx; x += width)
                    {
                        for(int k = 0, maxk = width / 2; k < maxk; ++k)
                        {
                            int index = Mathf.Min(maxx, x + k);
                            texture.SetPixel(deltaX, index, mWalkableColor);
                            texture.SetPixel(deltaX + 1, index, mWalkableColor);
                            texture.SetPixel(wtex - deltaX - 1, index, mWalkableColor);
                            texture.SetPixel(wtex - deltaX, index, mWalkableColor);
                        }
                    }

                }
                else if (deltaX <= 0)
                {
                    //! left & right region fill
                    for (int x =deltaX, maxx = wtex - deltaX; x < maxx; ++x)
                    {
                        // Mirror case: the content fills the full width, so for every column, rows
                        // 0..deltaY and their mirrors at htex - y are filled.
                        for (int y = 0, maxy = deltaY; y <= maxy; ++y)
                        {
                            texture.SetPixel(x, y, mUnuseAreaColor);
                            texture.SetPixel(x, htex - y, mUnuseAreaColor);
                        }
                    }

                    // Same dash pattern along the top and bottom inner edges, 16 columns on and 16
                    // off.
                    int width = 32;
                    //! gen some valid path
                    for (int x = deltaX, maxx = wtex - deltaX; x < maxx; x += width)
                    {
                        for (int k = 0, maxk = width / 2; k < maxk; ++k)
                        {
                            int index = Mathf.Min(maxx, x + k);
                            texture.SetPixel(index, deltaY, mWalkableColor);
                            texture.SetPixel(index, deltaY + 1, mWalkableColor);
                            texture.SetPixel(index, htex - deltaY - 1, mWalkableColor);
                            texture.SetPixel(index, htex - deltaY, mWalkableColor);
                        }
                    }


                }
			}
            texture.Apply();
        }

        // call when the user drag the window
        void OnDrag(Vector2 delta)
        {
			Drag();
        }

		void OnPress(bool bPressed){
			if (bPressed){
				Drag();
			}
		}

		/// <summary>
		/// Converts the pointer to a world point at the minimap's depth in front of the UI camera,
		/// moves the camera frame there, and reads the frame's local position back as minimap
		/// pixels. Those pixels are scaled by mUIToTk2dFactor and offset by the render rect centre
		/// to get the camera target, which keeps the camera's own z.
		/// </summary>
		void Drag(){
            UnityEngine.Vector3 pos = Input.mousePosition;
            pos.z = this.transform.position.z - UICamera.currentCamera.transform.position.z;
            UnityEngine.Vector3 nowPos = UICamera.currentCamera.ScreenToWorldPoint(pos);

            m_cameraRect.transform.position = nowPos;
            UnityEngine.Vector3 nowLocalPos = m_cameraRect.transform.localPosition;

			Rect rect = mCacheCC.CameraRenderRect;

            // Stopping by name works only because MoveSmooth is also started by name. A new target
            // restarts the glide from the camera's current position.
            if (mDragging) base.StopCoroutine("MoveSmooth");

            mFromPos = mCacheCC.transform.position;
            mToPos.x = nowLocalPos.x * mUIToTk2dFactor.x + rect.center.x;
            mToPos.y = nowLocalPos.y * mUIToTk2dFactor.y + rect.center.y;
            mToPos.z = mCacheCC.transform.position.z;
            base.StartCoroutine("MoveSmooth");
		}

        /// <summary>
        /// mStep must equal 1 / mSteps for the last Lerp to land exactly on the target.
        /// </summary>
        int mSteps = 8;
        float mStep = 0.125f;

        /// <summary>
        /// Moves in mSteps equal Lerp steps; with 8 steps of 0.125 the last step reaches t = 1, so
        /// the camera ends at mToPos. Each wait lets at least one frame pass, so the glide takes
        /// about eight frames.
        /// </summary>
        IEnumerator MoveSmooth()
        {
            mDragging = true;
            for (int i = 1; i <= mSteps; i++)
            {
                mCacheCC.MoveTo(Vector3.Lerp(mFromPos, mToPos, i * mStep), 0f);
                yield return new WaitForSeconds(0.001f);
            }
            mDragging = false;
        }

		bool IsLocalUnit(BaseUnit u){
			if (u == null || u.playerOwner == null || !u.playerOwner.isLocalPlayer)
				return false;

			return true;
		}

        /// <summary>
        /// Holds every icon, keyed by the GetInstanceID of its unit, trigger or target area, with
        /// at most one entry per key.
        /// </summary>
        Dictionary<int, MiniMapIcon> mSprites = new Dictionary<int, MiniMapIcon>();

		private List<BaseUnit> mUnits = new List<BaseUnit>();
		private float mLastTime = 0;
        /// <summary>
        /// Refreshes icons at most every 0.5 s. Units that already have a hint icon only get its
        /// position and flash colour updated. Visible units get a coloured icon, which is created
        /// on first sight, and hidden units keep their icon but hide it. Toggling mFlashTag on each
        /// refresh makes flashing colours alternate every half second.
        /// </summary>
        void DrawDynamic()
        {
            if (mPlayer == null)
                return;

			float now = Time.time;
			if (now - mLastTime < 0.5f)
				return;

			mLastTime = now;

			UnitManager.GetAllUnits(ref mUnits);
			int cnt = mUnits.Count;
			for (int i = 0; i < cnt; ++i) {
				var u = mUnits [i];
				if (u == null)
					continue;

				MiniMapIcon icon = GetIcon (u.GetInstanceID ());
				if (icon != null && icon is MiniMapHintIcon) {
					DrawHintIcon (u);
					continue;
				}	

				if (u.IsVisible) {
					DrawUnitIcon (u);
				} else {
					MiniMapIcon sprite = GetIcon (u.GetInstanceID ());
					if (sprite != null) {
						sprite.Hide ();
					}
				}
			}

            mFlashTag = !mFlashTag;
        }

        bool mFlashTag = true;

        /// <summary>
        /// Ownerless units and LE_Common units get no icon. The local player's units in attack
        /// state turn red on every other refresh. Buildings use the larger icon, and the position
        /// is clamped so the whole icon stays inside the content.
        /// </summary>
        void DrawUnitIcon(BaseUnit u)
        {
            Player p = u.playerOwner;
            if (p == null || u.unitID == UnitIDEnum.LE_Common)
                return;

            Color theColor = UtilPlayer.GetTeamColor(p.teamColorIndex);
            if (p == PlayerManager.localPlayer && u.battle != null && u.battle.isAttackState && mFlashTag)
            {
                theColor = Color.red;
            }

            if (u is Building)
            {
                DrawIcon(u, theColor, LocalPosInMiniMap(u, BUINDING_SIZE), BUINDING_SIZE, BUINDING_SIZE);
            }
            else
            {
				DrawIcon(u, theColor, LocalPosInMiniMap(u, UNIT_SIZE), UNIT_SIZE, UNIT_SIZE);
            }
        }

		/// <summary>
		/// draw hint icon on minimap
		/// set position and got no need to draw others
		/// </summary>
		/// <param name="u">U.</param>
		void DrawHintIcon(BaseUnit u)
		{
			// draw by self
			Vector3 pos = LocalPosInMiniMap(u);
			// The position is not clamped, so a hint can sit outside the content rect. Only hints
			// flagged as protect units change colour, alternating red and green, while the unit is
			// under attack.
			MiniMapHintIcon hint = GetIcon (u) as MiniMapHintIcon;
			if (hint != null) {
				hint.SetPosition(pos);
	            if (u.battle != null && u.battle.isUnderAttack)
	            {
	                if (hint.isProtectUnit)
	                {
	                    if (mFlashTag)
	                    {
	                        hint.SetHintColor(Color.red);
	                    }
	                    else
	                    {
	                        hint.SetHintColor(Color.green);
	                    }
	                }
	            }
			}				
		}

		void DrawIcon(BaseUnit u, Color c, Vector3 pos, int w, int h){
            // Mines belonging to other players get neither an icon nor an entry, because the
            // return comes before GetIcon would create one.
            if (u.unitID == UnitIDEnum.UU_EMPMine
                || u.unitID == UnitIDEnum.UU_Mine)
            {

                if (u.playerOwner != PlayerManager.localPlayer)
                    return;
            }

			MiniMapIcon dynamics = GetIcon (u);
			if (dynamics != null) {
				dynamics.SetColor (c);
				dynamics.SetSize (w, h);
				dynamics.SetPosition (pos);
				dynamics.Show ();

			}
		}

		/// <summary>
		/// Looks up an icon only; never creates one.
		/// </summary>
		MiniMapIcon GetIcon(int id){
			if (mSprites.ContainsKey (id))
				return mSprites [id];
			
			return null;
		}


		/// <summary>
		/// Creates and registers an icon on first request, so callers drawing a unit need no
		/// separate create step.
		/// </summary>
		MiniMapIcon GetIcon(BaseUnit u){
			if (!u) return null;

			MiniMapIcon icon = GetIcon (u.GetInstanceID ());
			if (icon != null)
				return icon;

			return CreateIcon (u);
		}

		/// <summary>
		/// Buildings go under the static root and everything else under the dynamic root. Add then
		/// subscribes to the unit's events, so the icon is dropped when the unit dies, is destroyed
		/// or changes owner.
		/// </summary>
		MiniMapIcon CreateIcon(BaseUnit u){
			if (!u)
				return null;
			
			UISprite sprite = null;
			if (u is Building) {
				sprite = UtilUI.AddChild<UISprite> (buildingRoot, SiegeConfig.UIPrefab_MiniMapIcon);
			} else {
				sprite = UtilUI.AddChild<UISprite> (unitRoot, SiegeConfig.UIPrefab_MiniMapIcon);
			}
			
			if (sprite) {
				sprite.gameObject.name = string.Format ("UI_{0}", u.gameObject.name);
				sprite.transform.localScale = Vector3.one;

				MiniMapIcon icon = new MiniMapIcon (sprite, sprite.transform);
				Add (icon, u);
				return icon;
			}
			
			return null;
		}

		/// <summary>
		/// Replaces any icon already stored for the unit, so a regular icon becomes a hint and
		/// DrawDynamic switches to DrawHintIcon for it. When an entry already exists, no new event
		/// subscription is made here; otherwise Add subscribes. Hint types other than the three
		/// handled keep the prefab's icon.
		/// </summary>
		public void CreateHintIcon(BaseUnit u, int hintType, bool isPlayOverTimeAnim = false, bool isStayFocus = false){
			if (!u)
				return;

			UISprite sprite = UtilUI.AddChild<UISprite> (this.dynamicRoot, SiegeConfig.UIPrefab_MiniMapHintIcon);					
			if (sprite) {
				sprite.gameObject.name = string.Format ("UI_{0}", u.gameObject.name);
				MiniMapHintIcon icon = new MiniMapHintIcon (sprite, sprite.transform);
				icon.SetFocusAnim(isPlayOverTimeAnim, isStayFocus);
				HintType type = (HintType)hintType;
				int id = u.GetInstanceID ();
				if(type == HintType.DestroyHint)
				{
					icon.SetIcon("DestroyHint");
					icon.SetFocusColor(Color.red);
				}
				else if(type == HintType.ProtectHint)
				{
					icon.SetIcon("ProtectHint");
					icon.SetFocusColor(Color.green);  
				}
				else if(type == HintType.Occupy)
				{
					icon.SetIcon("TrigerHint");
					icon.SetFocusColor(Color.blue);  
				}
				if(mSprites.ContainsKey(id) )
				{
					MiniMapIcon iconPre = mSprites[id];
					if(iconPre != null)
					{
						mSprites.Remove(id);
						iconPre.Destroy();

					}
					mSprites[id] = icon;
				}
				else
					Add(icon, u);
				// Marks protect hints so that DrawHintIcon flashes them while the unit is under
				// attack.
				if(hintType == (int)HintType.ProtectHint)
					icon.isProtectUnit = true;
			}
		}

		/// <summary>
		/// Trigger and target-area hints are placed once here. DrawDynamic walks only units, so
		/// these icons do not move afterwards.
		/// </summary>
		public void CreateHintIcon(TrapTrigger t, int hintType, bool isPlayOverTimeAnim = false, bool isStayFocus = false){
			if (!t)
				return;

			UISprite sprite = UtilUI.AddChild<UISprite> (this.dynamicRoot, SiegeConfig.UIPrefab_MiniMapHintIcon);					
			if (sprite) {
				sprite.gameObject.name = string.Format ("UI_{0}", t.gameObject.name);
				MiniMapHintIcon icon = new MiniMapHintIcon (sprite, sprite.transform);
				icon.SetIcon("TrigerHint");
				int id = t.GetInstanceID ();
				if(mSprites.ContainsKey(id) )
				{
					MiniMapIcon iconPre = mSprites[id];
					if(iconPre != null)
					{
						mSprites.Remove(id);
						iconPre.Destroy();
					}
					mSprites[id] = icon;
				}
				else
					Add(icon, t);
				icon.SetFocusAnim(isPlayOverTimeAnim, isStayFocus);
				icon.SetFocusColor(Color.blue);
				sprite.transform.localPosition = LocalPosInMiniMap(t);
				icon.Show();
			}
		}

		public void CreateHintIcon(UI_TargetArea t, int hintType, bool isPlayOverTimeAnim = false, bool isStayFocus = false){
			if (!t)
				return;

			UISprite sprite = UtilUI.AddChild<UISprite> (this.dynamicRoot, SiegeConfig.UIPrefab_MiniMapHintIcon);					
			if (sprite) {
				sprite.gameObject.name = string.Format ("UI_{0}", t.gameObject.name);
				MiniMapHintIcon icon = new MiniMapHintIcon (sprite, sprite.transform);
				icon.SetIcon("TargetAreaHint");
				int id = t.GetInstanceID ();
				if(mSprites.ContainsKey(t.GetInstanceID ()) )
				{
					MiniMapIcon iconPre = mSprites[id];
					if(iconPre != null)
					{
						mSprites.Remove(id);
						iconPre.Destroy();

					}
					mSprites[id] = icon;
				}
				else
					Add(icon, t);
				icon.SetFocusAnim(isPlayOverTimeAnim, isStayFocus);
				icon.SetFocusColor(Color.yellow);
				sprite.transform.localPosition = LocalPosInMiniMap(t);
				icon.Show();
			}
		}

		/// <summary>
		/// An owner change drops the icon and the unit's UI_UnitHint child. The next refresh in
		/// DrawDynamic recreates a plain icon in the new team's colour if the unit is visible.
		/// </summary>
		void HandleOnUnitEventCallback(UnitEventInfo obj){
			if (!obj.sender) return;

			if (obj.unitEvent == UnitEvent.UnitDead || obj.unitEvent == UnitEvent.UnitDestroy) {
				Remove (obj.sender);
			}
			if (obj.unitEvent == UnitEvent.PlayerOwnerChange) {
				Remove (obj.sender);

				valriren.UI.UI_UnitHint uiHint = obj.sender.GetComponentInChildren<valriren.UI.UI_UnitHint> ();

				if (uiHint)
				{
					GameObject.Destroy (uiHint.gameObject);
				}
			}
		}

		void HandleOnTargetAreaDiableCallback(UI_TargetArea target){
			Remove (target);

		}

		void HandleOnTrigerEventCallback(SpaceTrigger triger){
			// triger must be a TrapTrigger; the direct cast throws otherwise.
			TrapTrigger pt = (TrapTrigger)triger;
			Remove (pt);
		}

		/// <summary>
		/// Unsubscribes before the lookup, so the handler is detached even when no icon is stored.
		/// </summary>
		void Remove(UI_TargetArea t){
			if (!t)
				return;

			t.OnTargetAreaDisable -= HandleOnTargetAreaDiableCallback;
			int id = t.GetInstanceID();
			if (!mSprites.ContainsKey(id))
				return;

			MiniMapIcon icon = mSprites [id];
			icon.Destroy ();
			mSprites.Remove (id);
		}


		void Remove(TrapTrigger t){
			if (!t)
				return;

			t.OnTriggerDestroyCallback -= HandleOnTrigerEventCallback;

			int id = t.GetInstanceID();
			if (!mSprites.ContainsKey(id))
				return;

			MiniMapIcon icon = mSprites [id];
			icon.Destroy ();
			mSprites.Remove (id);
		}

		void Remove(BaseUnit u){
			if (!u) return;

			u.UnitEventCallback -= HandleOnUnitEventCallback;
			
            int id = u.GetInstanceID();
			if (!mSprites.ContainsKey(id))
				return;

            MiniMapIcon icon = mSprites[id];
            icon.Destroy();
			mSprites.Remove (id);
		}

        public void RemoveHint(BaseUnit u)
        {
            if (!u) return;
            valriren.UI.UI_UnitHint uiHint = u.GetComponentInChildren<valriren.UI.UI_UnitHint>();
            if (uiHint != null)
            {
                GameObject.Destroy(uiHint.gameObject);
            }

            Remove(u);
        }
		
		/// <summary>
		/// Ignores an ID that is already present, so Add subscribes an object at most once.
		/// </summary>
		void Add(MiniMapIcon icon, BaseUnit u){
			if (!u) return;

            int id = u.GetInstanceID();
			if (mSprites.ContainsKey(id))
				return;

			u.UnitEventCallback += HandleOnUnitEventCallback;
            mSprites.Add(id, icon);
		}

		void Add(MiniMapIcon icon, TrapTrigger t){
			if (!t) return;
			
			int id = t.GetInstanceID();
			if (mSprites.ContainsKey(id))
				return;
			
			t.OnTriggerDestroyCallback += HandleOnTrigerEventCallback;
			mSprites.Add(id, icon);
		}

		void Add(MiniMapIcon icon, UI_TargetArea t){
			if (!t) return;
			
			int id = t.GetInstanceID();
			if (mSprites.ContainsKey(id))
				return;
			
			t.OnTargetAreaDisable += HandleOnTargetAreaDiableCallback;
			mSprites.Add(id, icon);
		}


        Vector3 LocalPosInMiniMap(BaseUnit u){
			return LocalPosInMiniMap (u.unitTransform.position, 0, 0);
        }
        Vector3 LocalPosInMiniMap(BaseUnit u, float size){
			return LocalPosInMiniMap (u.unitTransform.position, size, size);
		}

		Vector3 LocalPosInMiniMap(TrapTrigger t){
			return LocalPosInMiniMap (t.transform.position);
		}

		Vector3 LocalPosInMiniMap(UI_TargetArea t){
			return LocalPosInMiniMap (t.transform.position);
		}
		/// <summary>
		/// Maps a world point to minimap pixels relative to the camera-rect centre, without
		/// clamping. Example: with factor 0.5 and centre (100,50), world (140,30) maps to
		/// (20,-10,0).
		/// </summary>
		public Vector3 LocalPosInMiniMap( Vector3 wp){
			Vector3 pos = wp;

			pos.x = (pos.x - mTk2dTarRect.center.x) * mTk2dToUIFactor.x;
			pos.y = (pos.y - mTk2dTarRect.center.y) * mTk2dToUIFactor.y;
			pos.z = 0f;
			return pos;
		}

		public Vector3 LocalPosInMiniMap(Vector3 wp, Vector2 size){
			return LocalPosInMiniMap (wp, size.x, size.y);
		}

		/// <summary>
		/// Same mapping, then clamps so that a w×h icon stays fully inside the content rect; with
		/// xMin -50 and w 8, x is held at -46 or more.
		/// </summary>
		public Vector3 LocalPosInMiniMap(Vector3 wp, float w, float h){
			Vector3 pos = wp;

			pos.x = (pos.x - mTk2dTarRect.center.x) * mTk2dToUIFactor.x;
			pos.y = (pos.y - mTk2dTarRect.center.y) * mTk2dToUIFactor.y;
			pos.z = 0f;
			//Check the posintion is in Content range or Not, if not, re-position it.
			pos.x = Mathf.Clamp(pos.x, mMiniMapContentRect.xMin + w * 0.5f, mMiniMapContentRect.xMax - w * 0.5f);
			pos.y = Mathf.Clamp(pos.y, mMiniMapContentRect.yMin + h * 0.5f, mMiniMapContentRect.yMax - h * 0.5f);

			return pos;
		}

		/// <summary>
		/// Adds one green hollow-rect marker per put-in area at its unclamped position. The markers
		/// are not stored in mSprites, so Remove never touches them.
		/// </summary>
		void InitTeamPutInIcon(){
			UI_TeamPutInManager mgr = FindObjectOfType<UI_TeamPutInManager>();

			if (mgr) {
				List<UI_TeamPutInArea> allAreas = mgr.AllAreas;

				for (int i = 0, max = allAreas.Count; i < max; ++i) {

					UISprite sprite = UtilUI.AddChild<UISprite> (dynamicRoot, SiegeConfig.UIPrefab_MiniMapIcon);					
					if (sprite) {
						sprite.gameObject.name = "putin_" + i;
						sprite.transform.localScale = UnityEngine.Vector3.one;

						sprite.spriteName = "hollow_rect";
						sprite.color = Color.green;

						sprite.transform.localPosition = LocalPosInMiniMap(allAreas[i].transform.position);
					}

				}
			}
		}
        #endregion

	}
}
