/*
 * Shows a team on the battle minimap and draws an arrow toward its current move target. Each
 * LateUpdate moves the head sprite to the team's position. When a target is set, an arrow sprite
 * travels from the team toward the target sprite, hides once it passes the target, and restarts
 * after about a second. This repeats until the team reaches the target or goes idle after moving.
 * Instances come from LoadFromPrefab, which binds the Team. The head appears only after SetIcon
 * gives it a sprite name. Vector3.zero in mTargetPos means no target.
 */
namespace valriren.UI
{
    using valriren;
    using System;
    using UnityEngine;

    public class UI_MiniMapTeamIcon : MonoBehaviour
    {
        public UISprite m_headSprite;
        public UISprite m_arrowSprite;
        public UISprite m_targetSprite;
        private bool mCachedMinimapSize;
        private Vector2 mHeadSize;
        private Vector2 mTargetSize;
        private UITeamIconType mTeamStatus;
        /// <summary>
        /// True from the moment the arrow passes the target until CalcArrowParams relaunches it.
        /// </summary>
        private bool mPaused;
        private Team Owner;
        private UI_Team mTeamUI;
        private UI_MiniMap mMiniMap;
        /// <summary>
        /// World-space target. Vector3.zero means none, so SetTarget(Vector3.zero) hides the arrow
        /// and target sprites on the next LateUpdate.
        /// </summary>
        private Vector3 mTargetPos;
        /// <summary>
        /// Time.time when the arrow last paused; it is compared against a 1-second gap.
        /// </summary>
        private float mLastTime;
        /// <summary>
        /// Becomes true once the team reports Move after the latest SetTarget. Because of this, an
        /// Idle status clears the target only after the team has actually started moving.
        /// </summary>
        private bool mMoved;
        /// <summary>
        /// The head sprite stays hidden until SetIcon receives a non-empty name.
        /// </summary>
        private bool mHeadIconNull = true;
        /// <summary>
        /// Unit direction from the arrow's start to the target sprite in minimap local space;
        /// CalcArrowParams recomputes it.
        /// </summary>
        private Vector3 mDir = Vector3.zero;

        private void Awake()
        {
            this.mMiniMap = UI_Singleton<UI_Battle>.Instance.m_minimap;
            // Re-parents under the minimap's dynamic root and resets the local transform so
            // positions from LocalPosInMiniMap apply directly.
            base.transform.parent = this.mMiniMap.dynamicRoot;
            base.transform.localPosition = Vector3.zero;
            base.transform.localScale = Vector3.one;
            this.m_headSprite.gameObject.SetActive(false);
            this.m_arrowSprite.gameObject.SetActive(false);
            this.m_targetSprite.gameObject.SetActive(false);
            this.mCachedMinimapSize = false;
            // Authored sprite sizes are captured before any change. They are passed to
            // LocalPosInMiniMap when placing the head and target sprites.
            this.mHeadSize = new Vector2((float) this.m_headSprite.width, (float) this.m_headSprite.height);
            this.mTargetSize = new Vector2((float) this.m_targetSprite.width, (float) this.m_targetSprite.height);
        }

        private void LateUpdate()
        {
            // LateUpdate tolerates an unbound icon (Owner null) and a team with no units by hiding
            // only the head.
            if ((this.Owner == null) || !this.Owner.HasUnits)
            {
                this.ShowHead(false);
            }
            else
            {
                this.ShowHead(true);
                this.CacheMinimapSize();
                this.mTeamStatus = this.mTeamUI.TeamStatus;
                this.m_headSprite.transform.localPosition = this.mMiniMap.LocalPosInMiniMap(this.mTeamUI.CurrentPosition, this.mHeadSize);
                // The target is dropped when the team has moved and is now Idle, or when the
                // target point lies inside the team's current bounds.
                if ((this.mMoved && (this.mTeamStatus == UITeamIconType.Idle)) || this.mTeamUI.CurrentBounds.Contains(this.mTargetPos))
                {
                    this.mTargetPos = Vector3.zero;
                }
                if (!this.mMoved && (this.mTeamStatus == UITeamIconType.Move))
                {
                    this.mMoved = true;
                }
                if (this.mTargetPos == Vector3.zero)
                {
                    this.m_targetSprite.gameObject.SetActive(false);
                    this.m_arrowSprite.gameObject.SetActive(false);
                }
                else
                {
                    // After a pause of more than one second, the arrow restarts from the team's
                    // current position.
                    if (this.mPaused && ((Time.time - this.mLastTime) > 1f))
                    {
                        this.CalcArrowParams();
                    }
                    if (!this.mPaused)
                    {
                        // The arrow steps 5 minimap units per frame, so its speed depends on frame
                        // rate. Setting z to 0 keeps it in the minimap plane.
                        Vector3 vector = this.mDir * 5f;
                        vector.z = 0f;
                        this.m_arrowSprite.transform.localPosition += vector;
                        Vector3 normalized = (this.m_targetSprite.transform.localPosition - this.m_arrowSprite.transform.localPosition).normalized;
                        // Detects overshoot: if the arrow-to-target direction flips sign on x or y
                        // compared with mDir, the arrow has passed the target. With mDir = (0.6,
                        // 0.8), landing to the right of the target makes normalized.x negative, so
                        // the product is below 0 and the arrow pauses.
                        if (((normalized.x * this.mDir.x) < 0f) || ((normalized.y * this.mDir.y) < 0f))
                        {
                            this.mLastTime = Time.time;
                            this.m_targetSprite.gameObject.SetActive(false);
                            this.m_arrowSprite.gameObject.SetActive(false);
                            this.mPaused = true;
                        }
                    }
                }
            }
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Toggles the head only when an icon is set and its active state differs from the
        /// requested one.
        /// </summary>
        private void ShowHead(bool toShow)
        {
            if (!this.mHeadIconNull && (this.m_headSprite.gameObject.activeSelf != toShow))
            {
                this.m_headSprite.gameObject.SetActive(toShow);
            }
        }

        private void CacheMinimapSize()
        {
            if (!this.mCachedMinimapSize)
            {
                this.mCachedMinimapSize = true;
            }
        }

        private void BindTeam(Team t)
        {
            this.Owner = t;
            this.mTeamUI = t.UI;
        }

        public void SetIcon(string icon)
        {
            if (!string.IsNullOrEmpty(icon))
            {
                this.m_headSprite.spriteName = icon;
                this.mHeadIconNull = false;
            }
        }

        /// <summary>
        /// Starts the arrow at the team's minimap position and places the target sprite. It then
        /// aims the arrow at the target and shows both sprites. The angle is atan2 in degrees minus
        /// 90, then wrapped by NGUIMath.WrapAngle. For mDir = (-0.707, -0.707), atan2 gives -135,
        /// which becomes -225 after subtracting 90 and wraps to 135.
        /// </summary>
        private void CalcArrowParams()
        {
            this.m_arrowSprite.transform.localPosition = this.mMiniMap.LocalPosInMiniMap(this.mTeamUI.CurrentPosition);
            this.m_targetSprite.transform.localPosition = this.mMiniMap.LocalPosInMiniMap(this.mTargetPos, this.mTargetSize);
            this.mDir = (this.m_targetSprite.transform.localPosition - this.m_arrowSprite.transform.localPosition).normalized;
            this.m_targetSprite.gameObject.SetActive(true);
            this.m_arrowSprite.gameObject.SetActive(true);
            float z = ((Mathf.Atan2(this.mDir.y, this.mDir.x) * 180f) / 3.1415927f) - 90f;
            z = NGUIMath.WrapAngle(z);
            this.m_arrowSprite.transform.localRotation = Quaternion.Euler(0f, 0f, z);
            this.mPaused = false;
        }

        /// <summary>
        /// Clearing mMoved makes the new target wait for a Move status before Idle can cancel it.
        /// </summary>
        public void SetTarget(Vector3 toPos)
        {
            this.mMoved = false;
            this.mTargetPos = toPos;
            this.CalcArrowParams();
        }

        /// <summary>
        /// Returns null when no UI_Battle instance exists. Until BindTeam runs, Owner is null and
        /// LateUpdate only hides the head.
        /// </summary>
        public static UI_MiniMapTeamIcon LoadFromPrefab(Team t)
        {
            if (UI_Singleton<UI_Battle>.Instance == null)
            {
                return null;
            }
            UI_MiniMapTeamIcon component = UtilUI.AddChild<UI_MiniMapTeamIcon>(UI_Singleton<UI_Battle>.Instance.m_minimap.dynamicRoot, SiegeConfig.UIPrefab_MinimapTeamIcon, false);
            if ((bool) component)
            {
                component.BindTeam(t);
            }
            return component;
        }
    }
}
