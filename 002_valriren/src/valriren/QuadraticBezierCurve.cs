/*
 * Holds two helpers. BehaviourTreeOwnerUtil starts or stops NodeCanvas behaviour trees across the
 * scene, along with the AI of the units in UnitManager. QuadraticBezierCurve evaluates points on,
 * and the length of, a curve through a start, a control and an end point. AllActive first toggles
 * each scene owner through SetActive, then calls AllAIActive for the units.
 */
using UnityEngine;

namespace valriren
{
    public static class BehaviourTreeOwnerUtil
    {
        public static void AllActive(bool bActive)
        {
            NodeCanvas.BehaviourTrees.BehaviourTreeOwner[] owners = GameObject.FindObjectsOfType<NodeCanvas.BehaviourTrees.BehaviourTreeOwner>();
            foreach (NodeCanvas.BehaviourTrees.BehaviourTreeOwner bto in owners)
            {
                if (bto == null)
                    continue;

                SetActive(bto, bActive);
            }

            AllAIActive(bActive);
        }

        public static void AllAIActive(bool bActive)
        {
            System.Collections.Generic.List<BaseUnit> all = UnitManager.allUnits;
            for (int i = 0; i < all.Count; i++)
            {
                BaseUnit unit = all[i];
                if (unit == null)
                    continue;
                if (unit.aiOwner != null)
                {
                    unit.aiOwner.EnableAI(bActive);
                }
                // aiOwner is toggled regardless, but a unit's own tree owner is started or stopped
                // only while the unit has a battle.
                if (unit.btOwner != null && unit.battle != null)
                {
                    if (bActive)
                        unit.btOwner.StartBehaviour();
                    else unit.btOwner.StopBehaviour();
                }
            }
        }
        public static void SetActive(NodeCanvas.BehaviourTrees.BehaviourTreeOwner bto, bool bActive)
        {
            // Disabled owners are left alone. Starting skips trees that are already running, and
            // stopping also covers paused ones.
            if (bto == null || !bto.enabled)
                return;
            if (bActive)
            {
                if (!bto.isRunning)
                    bto.StartBehaviour();
            }
            else
            {
                if (bto.isRunning || bto.isPaused)
                    bto.StopBehaviour();
            }
        }
    }

    /// <summary>
    /// 二次方贝兹曲线计算
    /// </summary> 
    public class QuadraticBezierCurve : IBezierCurve
    {
        /// <summary>
        /// 开始点
        /// </summary>
        public Vector3 p0;

        /// <summary>
        /// 控制点
        /// </summary>
        public Vector3 p1;

        /// <summary>
        /// 结束点
        /// </summary>
        public Vector3 p2;

        /// <summary>
        /// 构造函数设置p0 p1 p2
        /// </summary>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public QuadraticBezierCurve(Vector3 p0, Vector3 p1, Vector3 p2)
        {
            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
        }

        /// <summary>
        /// 获取真实坐标点，通过t [0,1]
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public Vector3 GetPoint(float t)
        {
            // Values outside [0, 1] throw. For example, t = 0.5 gives 0.25 p0 + 0.5 p1 + 0.25 p2.
            if (t < 0f || t > 1f)
            {
                throw new System.ArgumentOutOfRangeException("0.0 >= t <= 1.0: " + t);
            }
            float oneMinusT = 1f - t;
            //B(t)=(1-t)^2P0+2t(1-t)P1+t^2P2,t∈[0,1]
            return oneMinusT * oneMinusT * p0 + 2f * oneMinusT * t * p1 + t * t * p2;
        }

        /// <summary>
        /// 获取曲线长度
        /// </summary>
        public float GetLength()
        {
            // Computes the exact length in the XY plane only, ignoring z. It integrates the speed
            // sqrt(A t^2 + B t + C) from 0 to 1, since B'(t) = b + 2 a t with a = p0 - 2 p1 + p2
            // and b = 2 (p1 - p0).
            Vector3 a = Vector3.zero;
            Vector3 b = Vector3.zero;
            a.x = p0.x - 2 * p1.x + p2.x; a.y = p0.y - 2 * p1.y + p2.y;
            b.x = 2 * p1.x - 2 * p0.x; b.y = 2 * p1.y - 2 * p0.y;

            // Example: p0 (0,0), p1 (1,0) and p2 (2,0) give a = 0 and b = (2,0), so A = 0, B = 0,
            // C = 4, and the length is sqrt(4) = 2.
            float A = 4 * (a.x * a.x + a.y * a.y);
            float B = 4 * (a.x * b.x + a.y * b.y);
            float C = b.x * b.x + b.y * b.y;
            // Sabc is twice the speed at t = 1, and C_2 below is twice the speed at t = 0.
            float Sabc = 2 * Mathf.Sqrt(A + B + C);
            // A is zero when p1 is the midpoint of p0 and p2, the straight-line case; this formula
            // divides by A there, so that case uses the constant speed instead.
            if (A <= Mathf.Epsilon)
                return Mathf.Sqrt(C);
            float A_2 = Mathf.Sqrt(A);
            float A_32 = 2 * A * A_2;
            float C_2 = 2 * Mathf.Sqrt(C);
            float BA = B / A_2;
            return (A_32 * Sabc + A_2 * B * (Sabc - C_2) + (4 * C * A - B * B) * Mathf.Log((2 * A_2 + BA + Sabc) / (BA + C_2))) / (4 * A_32);
        }
    }
}
