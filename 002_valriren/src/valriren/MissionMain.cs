/*
 * Main mission branch that ends the game from its children each frame. Failure is checked first
 * and reports a loss; otherwise completion reports a win, records it and disables the branch.
 */
namespace valriren
{
    public class MissionMain : MissionBranch
    {
        protected override void OnUpdate()
        {
            if (IsFail())
            {
                GameMgr.GameOver(false);
            }
            else if (IsComplete())
            {
                GameMgr.GameOver(true);
                Clearing();
                end();
            }
        }
    }
}
