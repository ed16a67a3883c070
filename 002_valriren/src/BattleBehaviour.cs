/*
 * Each real update ticks team regrouping first, then area group logic; both managers must exist
 * beforehand.
 */
using UnityEngine;
using valriren;

public class BattleBehaviour : PvpBehaviour
{

    protected override void RealUpdate()
    {
        AITeamMgr.GetInstance().Update();
        AIAreaGroupMgr.GetInstance().Update();
    }
}
