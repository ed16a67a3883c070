/*
 * Drifts this object around its starting position by the accelerometer's x and y tilt, easing
 * toward the offset target in LateUpdate. The type is marked obsolete with error set, so any
 * reference to it fails to compile.
 */
using UnityEngine;

[System.ObsoleteAttribute("Gravitational Acceleration 3D UI has been deprecated", true)]
public class UI_Acceleration : MonoBehaviour {

    private Transform mCacheTrans;

    public Vector3 m_deltaFactor = new Vector3(0.3f,0.3f,0);
    public float   m_speed = 2.0f;

    private Vector3 m_deltaPos;
    private Vector3 m_basePos;

    private Vector3 m_lastDelta;
    private Vector3 m_av;

	void Awake () {
        mCacheTrans = transform;
	}
	
    void Start()
    {
        m_basePos = mCacheTrans.position;

        m_lastDelta = Input.acceleration;
        m_deltaPos = Vector3.zero;
    }

	void LateUpdate () {

        m_av = Input.acceleration;

        // Tilt changes below 0.01 on both axes are ignored, which also skips the easing for that
        // frame.
        if (Mathf.Abs(m_av.x - m_lastDelta.x) < 0.01f && Mathf.Abs(m_av.y - m_lastDelta.y) < 0.01f)
        {
            return;
        }

        m_lastDelta = m_av;

        m_deltaPos.x = m_deltaFactor.x * m_av.x;
        m_deltaPos.y = m_deltaFactor.y * m_av.y;

        mCacheTrans.position = Vector3.Lerp(mCacheTrans.position, m_basePos + m_deltaPos, Time.deltaTime * m_speed);
	}
}
