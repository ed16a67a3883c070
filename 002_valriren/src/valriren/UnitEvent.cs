namespace valriren
{
    // 单位状态
    public enum UnitState
    {
        /// <summary>
        /// Idle must stay 0 so a default-initialised state reads as idle.
        /// </summary>
        Idle = 0, // 无行为/只有朝向表现
        Move, // 移动
        Battle, // 战斗
        /// <summary>
        /// None is a sentinel meaning leave the current state unchanged, not a real state.
        /// </summary>
        None, // 不改变
    }

    // 单位事件类型
    public enum UnitEvent
    {
        None,
        DefenseDirChange, // 武器转向
        SightSet, // 视野设定
        UnitDead, // 被摧毁
        OutOfHp, // 进入危险状态
        HpChange, // 血量发生变化
        BeenApplied, // 被赋予buff/debuff
        Reveal, // 被侦测
        BeenTargeted, // 被锁定
        GotTargeting, // 拥有目标
        MoveEndPos, // 移动到达终点
        MoveEndMinDistToTarget, // 移动到达最小距离
        MoveStatePosEnd, // 等级停止运动了 [一般表示抵达目的地]
        MoveStateRotatingEnd, // 停止旋转了 [很久都无法运动的表现]
        MoveStateEnterNoRoute, // 进入无路状态
        MoveStateExitNoRoute, // 退出无路状态
        GetInShip, // 自己上船
        GetFromShip, // 自己下船
        WatchInPlayerSight, // 被玩家视线捕获
        WatchOutPlayerSight, // 脱离玩家视线
        OutpostStateChanged, // 前哨站状态改变
    }

    // 单位事件
    public struct UnitEventInfo
    {
        public BaseUnit sender;
        public BaseUnit receiver;
        public UnitEvent unitEvent;
        public object[] eventData;

        /// <summary>
        /// Forwards to the params overload with an explicit null, so eventData is null rather than
        /// an empty array.
        /// </summary>
        public UnitEventInfo(BaseUnit s, BaseUnit r, UnitEvent e)
            : this(s, r, e, null)
        {

        }
        public UnitEventInfo(BaseUnit s, BaseUnit r, UnitEvent e, params object[] data)
        {
            sender = s;
            receiver = r;
            unitEvent = e;
            eventData = data;
        }
        /// <summary>
        /// Returns a fresh value on each access; sender, receiver and eventData are all null.
        /// </summary>
        public static UnitEventInfo None
        {
            get { return new UnitEventInfo(null, null, UnitEvent.None); }
        }
    }

}
