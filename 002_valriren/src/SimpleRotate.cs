/*
 * Rotates the cached transform about m_vector at m_angle degrees per PvpTime second, on every
 * RealUpdate.
 */
using UnityEngine;

public class SimpleRotate : PvpBehaviour
{
    public Vector3 m_vector;
    //旋转轴
    public float m_angle;			//旋转角度

    Transform m_trs;

    void Start()
    {
        m_trs = transform;			//获取脚本所在Obj的TR
    }

    protected override void RealUpdate()
    {
        base.RealUpdate();

        m_trs.Rotate(m_vector, m_angle * PvpTime.deltaTime);	//旋转
    }
}
