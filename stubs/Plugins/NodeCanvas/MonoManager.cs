// Stand-in for NodeCanvas's MonoManager as the game uses it (a level singleton): MonoManager updates the running graphs of the synchronised simulation on its logical frames, LocalMonoManager the local ones on Unity frames.
namespace NodeCanvas
{
    public class MonoManager : LevelSingleton<MonoManager>
    {
        protected override void RealUpdate()
        {
            Graph.UpdateGraphs(false);
        }
    }

    /// <summary>Local graphs are not part of the synchronised simulation: they update on every Unity frame.</summary>
    public class LocalMonoManager : LevelSingleton<LocalMonoManager>
    {
        private LocalMonoManager()
        {
            NeedSync = false;
        }

        private void Update()
        {
            Graph.UpdateGraphs(true);
        }
    }
}
