/*
 * Moves this object's local position slightly toward the mouse to create a parallax effect. On the
 * first update it stores the starting local position and scales Background by the screen aspect
 * ratio relative to 4:3. On each update it maps the mouse to -1..1 around the screen center,
 * applies a sine curve and eases the value with a frame-scaled lerp, then offsets the stored
 * position by at most degrees.x and degrees.y.
 */
using UnityEngine;

public class PanCamera : PvpBehaviour
{
    public UnityEngine.GameObject Background;
    public UnityEngine.GameObject BREffect;
    public UnityEngine.GameObject BREffect1;
    public UnityEngine.GameObject BRPanel;
    public UnityEngine.GameObject TLEffect;
    public UnityEngine.GameObject TLEffect1;
    public UnityEngine.GameObject TLPanel;
    public Vector2 degrees = new Vector2(5f, 3f);
    public Vector2 range = new Vector2(1f, 1f);
    public Vector2 Shift = new Vector2(0, 30);
    public float Ratio = 5f;
    private Vector2 mRot = Vector2.zero;
    private Transform mTrans;
    private Vector3 mPos;
    private Vector3 pos;
    /// <summary>
    /// Defers ResetEffectPostion to the first RealUpdate rather than Start.
    /// </summary>
    private bool isResetEffect;


	void Start () 
    {
        UniLog.Log("Pan Carmera Run For Win,MAC");
        isResetEffect = false;
	}
    
    void ResetEffectPostion()
    {
        mTrans = transform;
        mPos = mTrans.localPosition;
        pos = mPos;
        // Equals 1 at 4:3; for example, 1920x1080 gives 1920*3/1080/4 ≈ 1.33.
        float scale = Screen.width * 3f / Screen.height / 4f;
        if (Background != null)
        {
            Background.transform.localScale = new Vector3(Background.transform.localScale.x * scale, Background.transform.localScale.y * scale, Background.transform.localScale.z);
        }
    }

    protected override void RealUpdate() 
    {
        if (!isResetEffect)
        {
            ResetEffectPostion();
            isResetEffect = true;
        }
        // Locate the mouse relative to the screen center
        float delta = RealTime.deltaTime;
        pos = Input.mousePosition;

        var x = Screen.width * 0.5f;
        var y = Screen.height * 0.5f;
        // Afterwards pos.x is -1 at the left edge, 0 at the center and 1 at the right edge.
        pos.x = (pos.x - x) / x;
        pos.y = (pos.y - y) / y;

        // Limit the relative position within the specified range
        float angleX = Mathf.Clamp((pos.x - Shift.x / 180) / range.x, -1f, 1f) * Mathf.PI / 2;
        float angleY = Mathf.Clamp((pos.y - Shift.y / 180) / range.y, -1f, 1f) * Mathf.PI / 2;

        // Shift is divided by 180, so Shift.y 30 moves the neutral point to pos.y ≈ 0.167; the
        // sine then maps the clamped ±π/2 to ±1 and flattens the response near the ends.
        angleX = Mathf.Sin(angleX);
        angleY = Mathf.Sin(angleY);

        // Smoothly blend the relative mouse position
        mRot = Vector2.Lerp(mRot, new Vector2(angleX, angleY), delta * Ratio);

        // Calculate the final position and rotation
        angleX = degrees.x * mRot.x;
        angleY = degrees.y * mRot.y;
        // Only x and y are offset from the stored position; z stays as it was.
        mTrans.localPosition = new Vector3(mPos.x + angleX, mPos.y + angleY, mPos.z);
	}
}
