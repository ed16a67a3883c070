/*
 * Plays a secondary tk2d sprite animation pinned to a host animator, borrowing the host's clip
 * library and keeping its sprite matched to the host's sort order, tint, visibility, scale and
 * layer. Play sets up the host, position, rotation, base scale and sorting layer, starts the clip
 * and applies each sync step once. After that the owner must call UpdateSubAnimator every frame to
 * advance the clip and re-apply the sync steps; the layer is copied only in Play. When a clip
 * completes, the object deactivates itself.
 */
using UnityEngine;

public class SubAnimator : PvpBehaviour {
    public tk2dSpriteAnimator host;
    public tk2dBaseSprite hostSprite;
    public tk2dSpriteAnimator tkAnimator;
    public tk2dBaseSprite sprite;
    /// <summary>
    /// 挂接点
    /// </summary>
    public Transform attachPoint;

    protected Transform m_transform;
    protected MeshRenderer m_hostSpriteRenderer;
    protected MeshRenderer m_spriteRenderer;

    public string clipName = string.Empty;
    public int orderOffset = 1;
    public bool followParentColor = true;

    /// <summary>
    /// Base scale captured in Play; UpdateScale multiplies it by the host's scale on every update.
    /// </summary>
    protected Vector3 m_scale = Vector3.one;
    protected bool m_flipByDirection = true;

    public bool playing {
        // The animator's Playing flag alone is not enough: the object must also be active and have
        // a current clip.
        get { return tkAnimator.Playing && gameObject.activeInHierarchy && tkAnimator.CurrentClip != null; }
    }

    public bool active {
        get { return gameObject.activeInHierarchy; }
        set { gameObject.SetActive(value); }
    }
    
    void Start() {
        m_transform = transform;
        if (tkAnimator) {
            // Hooks completion so that a finished clip hides the whole object.
            tkAnimator.AnimationCompleted += OnAnimationCompleted;
        }
    }

    public void Stop() {
        tkAnimator.Stop();
    }

    public void UpdateSubAnimator(float deltaTime) {
        // Advances the clip first, then re-syncs sort order, tint, visibility and scale with the
        // host.
        UpdateAnimation(deltaTime);
        UpdateSortingOrder();
        UpdateColor();
        UpdateVisible();
        UpdateScale();
    }

    public void Play(tk2dSpriteAnimator hostAnimator, Transform attachPoint, string clipName, Vector3 scale, string sortingLayerName, int order, bool syncClipTime, bool flipByDirection = true) {
        if (tkAnimator == null || hostAnimator == null) {
            return;
        }

        // The clip is looked up on the host because the host's library is copied below; a name the
        // host lacks aborts Play.
        tk2dSpriteAnimationClip clip = hostAnimator.GetClipByName(clipName);
        if (clip == null) return;

        if (attachPoint == null) {
            return;
        }

        // Calling Play again for the same clip and attach point while it still runs is ignored, so
        // the clip does not restart.
        if (this.attachPoint == attachPoint && this.clipName == clipName && tkAnimator.IsPlaying(tkAnimator.CurrentClip)) {
            return;
        }

        host = hostAnimator;
        hostSprite = host.Sprite;
        tkAnimator.Library = host.Library;

        this.attachPoint = attachPoint;
        this.clipName = clipName;

        if (m_transform == null) {
            m_transform = transform;
        }

        // Position and rotation are copied once here; nothing in this class follows the attach
        // point afterwards.
        m_transform.position = attachPoint.position;

        m_hostSpriteRenderer = host.GetComponent<MeshRenderer>();
        if (m_spriteRenderer == null) {
            m_spriteRenderer = GetComponent<MeshRenderer>();
        }

        m_transform.rotation = attachPoint.rotation;

        orderOffset = order;
        // With flipping off, a negative x is made positive so the sprite never mirrors, e.g.
        // (-2,1,1) becomes (2,1,1).
        if (!flipByDirection) {
            sprite.scale = new Vector3(Mathf.Abs(scale.x), scale.y, scale.z);
        } else {
            sprite.scale = scale;
        }
        m_scale = sprite.scale;
        m_flipByDirection = flipByDirection;

        if (m_hostSpriteRenderer != null && m_spriteRenderer != null) {
            // An empty or "Default" layer name means the host's sorting layer is used.
            if (string.IsNullOrEmpty(sortingLayerName) || sortingLayerName == "Default") {
                m_spriteRenderer.sortingLayerName = m_hostSpriteRenderer.sortingLayerName;
            } else {
                m_spriteRenderer.sortingLayerName = sortingLayerName;
            }
        }

        gameObject.SetActive(true);
        tkAnimator.Play(clipName);

        if (syncClipTime) {
            // Copying the host's clip time after Play makes the clip start where the host is, not
            // at zero.
            SyncHostClipTime(host);
        }

        // The clip's own setting decides whether the tint follows the host; when it does not, the
        // tint resets to white once.
        followParentColor = clip.followParentVectorColor;
        if (!followParentColor) {
            sprite.color = Color.white;
        }

        UpdateSortingOrder();
        UpdateColor();
        UpdateVisible();
        UpdateScale();
        UpdateLayer();
    }

    protected void OnAnimationCompleted(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip) {
        gameObject.SetActive(false);
    }

    protected void SyncHostClipTime(tk2dSpriteAnimator hostAnimator) {
        if (hostAnimator == null || tkAnimator == null) {
            return;
        }
        tkAnimator.ClipTime = hostAnimator.ClipTime;
    }

    protected void UpdateSortingOrder() {
        if (sprite && hostSprite) {
            // Each orderOffset step is 5 sorting units: host 10 with offset 1 gives 15, with
            // offset -2 gives 0.
            sprite.SortingOrder = hostSprite.SortingOrder + orderOffset * 5;
        }
    }

    protected void UpdateLayer() {
        if (hostSprite) {
            gameObject.layer = hostSprite.gameObject.layer;
        }
    }

    protected void UpdateColor() {
        if (followParentColor && sprite && hostSprite) {
            sprite.color = hostSprite.color;
        }
    }

    protected void UpdateScale() {
        if (sprite && hostSprite) {
            Vector3 hostScale = hostSprite.scale;
            // E.g. base (2,1,1) and host (-1,1,1) give (-2,1,1) when flipping, but (2,1,1) when
            // flipping is off.
            if (!m_flipByDirection) {
                hostScale.x = Mathf.Abs(hostScale.x);
            }
            sprite.scale = Vector3.Scale(m_scale, hostScale);
        }
    }

    protected void UpdateVisible() {
        if (m_hostSpriteRenderer == null || m_spriteRenderer == null) {
            return;
        }

        // The sprite is shown or hidden exactly as the host renderer is.
        m_spriteRenderer.enabled = m_hostSpriteRenderer.enabled;
    }

    protected void UpdateAnimation(float deltaTime) {
        if (tkAnimator != null) {
            // Time comes only from the deltaTime the owner passes to UpdateSubAnimator.
            tkAnimator.UpdateAnimation(deltaTime);
        }
    }
}
