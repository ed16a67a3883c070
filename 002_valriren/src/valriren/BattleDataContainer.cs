namespace valriren
{
    /// <summary>
    /// The data of the asynchronous PvP battle being played or replayed, and of the homeland
    /// being visited, for the scene and UI that show it.
    /// </summary>
    public class BattleDataContainer
    {
        /// <summary>
        /// Set by the async PvP level controllers when the battle starts.
        /// </summary>
        public ASyncPvPBattlePara apvpPara;

        /// <summary>
        /// The parameters of the current homeland visit; null when not visiting.
        /// </summary>
        public VisitHomeLandSysPara VisitPara
        {
            get { return GameMgr.CurSysPara as VisitHomeLandSysPara; }
        }

        /// <summary>
        /// The base that the scene shows: the visited homeland, otherwise the defender's base of
        /// the battle.
        /// </summary>
        public AsyncPvpData pvpData
        {
            get
            {
                VisitHomeLandSysPara visit = VisitPara;
                if (visit != null)
                {
                    return visit.m_pvpData;
                }
                return apvpPara != null ? apvpPara.pvpData : null;
            }
        }

        /// <summary>
        /// True when the local player is the attacker of the battle (in a replay, false when the
        /// replay shows others attacking the player's base).
        /// </summary>
        public bool isAttackMode
        {
            get { return apvpPara.playerData.playerInfo.playerId == GlobalManager.Instance.UserIdentity.Name; }
        }
    }
}
