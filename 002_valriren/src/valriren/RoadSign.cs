/*
 * A building that tracks which teams currently have a unit inside the trigger of its child
 * StriveComponent, and can pick the team nearest to a given one. OnStart subscribes the trigger's
 * enter and exit callbacks and OnDestroy removes them; the callbacks feed AddTeam and RemoveTeam,
 * which keep the list free of nulls and duplicates. The local player's team manager holds which
 * sign is current, and this sign clears that choice when its own owner changes while it is
 * current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using valriren;

namespace valriren
{
    public class RoadSign : Building
    {
        public override UnitIDEnum unitID
        {
            get { return UnitIDEnum.NS_RefineryMedium; }
        }

        public RoadSign()
            : base()
        { }

        /// <summary>
        /// Each team appears at most once and null is never stored.
        /// </summary>
        private List<Team> mTeams = new List<Team>();

        bool IsCurrent { get { return this == CurrentRoad; } }

        /// <summary>
        /// Proxies the local player's team manager; the getter yields null when the player or
        /// manager is missing, and the setter then only logs an error and stores nothing.
        /// </summary>
        RoadSign CurrentRoad {
            get {
                if (PlayerManager.localPlayer && PlayerManager.localPlayer.teamManager)
                    return PlayerManager.localPlayer.teamManager.CurrentRoad;
                return null;
            }
            set {
                if (PlayerManager.localPlayer && PlayerManager.localPlayer.teamManager)
                    PlayerManager.localPlayer.teamManager.CurrentRoad = value;
                else
                    UniLog.LogError("PlayerManager.localPlayer.teamManager null");
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            var worldStriveCmpt = GetComponentInChildren<StriveComponent>();
            if (worldStriveCmpt)
            {
                var worldStriveTrigger = worldStriveCmpt.StriveTrigger;
                worldStriveTrigger.OnTriggerEnterGTCallback += HandleOnTriggerEnterGTCallback;
                worldStriveTrigger.OnTriggerExitGTCallback += HandleOnTriggerExitGTCallback;
            }
        }

        protected override void OnDestroy()
        {
            // Detaches the same handlers attached in OnStart, before base teardown, so the trigger
            // stops calling back into this sign.
            var worldStriveCmpt = GetComponentInChildren<StriveComponent>();
            if (worldStriveCmpt)
            {
                var worldStriveTrigger = worldStriveCmpt.StriveTrigger;
                worldStriveTrigger.OnTriggerEnterGTCallback -= HandleOnTriggerEnterGTCallback;
                worldStriveTrigger.OnTriggerExitGTCallback -= HandleOnTriggerExitGTCallback;
            }

            base.OnDestroy();
        }

        public override void RaiseUnitEvent(UnitEvent uEvent, BaseUnit sender, params object[] eventData)
        {
            base.RaiseUnitEvent(uEvent, sender, eventData);

            // Runs after the base handling; if ownership changes while this sign is the current
            // one, the current selection is cleared.
            if (uEvent == UnitEvent.PlayerOwnerChange && IsCurrent)
                CurrentRoad = null;
        }

        public override void OnTouchMe(Vector2 touchPos, Player tochPlayer)
        {
            // A touch by the owner does nothing; any other player's touch focuses on this sign.
            if (playerOwner == tochPlayer)
            {
            }
            else
            {
                FocusOnMe(touchPos, tochPlayer);
            }
        }

        void HandleOnTeamDestroy(Team t)
        {
            if (t == null)
                return;

            RemoveTeam(t);
        }

        void HandleOnTriggerEnterGTCallback(GridsTrigger other)
        {
            if (other == null)
                return;

            var u = other.GetComponent<Unit>();
            if (u)
            {
                Team t = u.Team;
                if (t)
                {
                    // Only units that belong to a team are tracked; unit-less or team-less entries
                    // are ignored.
                    AddTeam(u.Team);
                }
            }
        }

        void HandleOnTriggerExitGTCallback(GridsTrigger other)
        {
            if (other == null)
                return;

            var u = other.GetComponent<Unit>();
            if (u)
            {
                // A single unit leaving drops its whole team, even if other units of that team are
                // still inside; a null team is ignored by RemoveTeam.
                RemoveTeam(u.Team);
            }
        }

        void AddTeam(Team t)
        {
            if (t == null)
                return;

            if (mTeams.Contains(t))
                return;

            mTeams.Add(t);
        }

        void RemoveTeam(Team t)
        {
            if (t == null)
                return;

            if (!mTeams.Contains(t))
                return;

            mTeams.Remove(t);
        }

        /// <summary>
        /// Linear scan over the tracked teams that returns the one with the smallest 2D distance
        /// between UI positions, skipping null entries and the asking team. Returns null when the
        /// list is empty or holds only the asking team.
        /// </summary>
        public Team GetTeamNear(Team other)
        {
            if (mTeams.Count < 0)
                return null;

            Team nearestTeam = null;
            // Starting at float.MaxValue lets the first candidate always win; with distances 5
            // then 3 the result is the second team, and on a tie the earlier team stays because
            // the test is strict.
            float minDistance = float.MaxValue;
            foreach (Team t in mTeams)
            {
                if (t == null || t == other)
                    continue;

                float dis = Util2D.Distance2DLogic(t.UI.CurrentPosition, other.UI.CurrentPosition, false);
                if (dis < minDistance)
                {
                    nearestTeam = t;
                    minDistance = dis;
                }
            }

            return nearestTeam;
        }
    }
}
