// Stand-in for NodeCanvas's MonoManager as the game uses it (a level singleton): MonoManager updates the running graphs of the synchronised simulation, LocalMonoManager the local ones.
namespace NodeCanvas
{
    public class MonoManager : LevelSingleton<MonoManager>
    {
        protected override void RealUpdate()
        {
            Graph.UpdateGraphs(false);
        }
    }

    public class LocalMonoManager : LevelSingleton<LocalMonoManager>
    {
        private LocalMonoManager()
        {
            NeedSync = false;
        }

        protected override void RealUpdate()
        {
            Graph.UpdateGraphs(true);
        }
    }
}
