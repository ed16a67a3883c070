/*
 * Groups child missions. The branch is complete when every child in list is complete, an empty
 * list included, and failed as soon as any child fails. Both checks are recomputed from the
 * children on each call rather than read from status.
 */
using System.Collections.Generic;

namespace valriren
{
    public class MissionBranch : MissionBase
    {
        public string title;
        public List<MissionBase> list;

        public override bool IsComplete()
        {
            foreach (MissionBase m in list)
            {
                if (!m.IsComplete())
                {
                    return false;
                }
            }
            return true;
        }

        public override bool IsFail()
        {
            foreach (MissionBase m in list)
            {
                if (m.IsFail())
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Clearing()
        {
            // Anything not complete at this point is recorded as failed, so calling Clearing
            // before the children finish marks the branch as failed.
            if (IsComplete())
            {
                status = MissionStatus.complete;
                UniLog.Log(title + " mission done.");
            }
            else
            {
                status = MissionStatus.fail;
                UniLog.Log(title + " mission fail.");
            }
        }

        protected override void OnUpdate()
        {
            // A loss disables the branch without recording a result, while a win records it first.
            if (GameMgr.gameState == GameState.GameLost)
            {
                end();
                return;
            }
            if (GameMgr.gameState == GameState.GameWin)
            {
                Clearing();
                end();
                return;
            }
        }
    }
}
