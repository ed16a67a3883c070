// Stand-in for NodeCanvas's stock reflection actions, which the tree only names as types (BehaviorTreeStatics lists them).
namespace NodeCanvas.Actions
{
    public class ExecuteFunction : ActionTask
    {
    }

    public class GetProperty : ActionTask
    {
    }
}

// Imported by a file of the tree that uses nothing from it.
namespace NodeCanvas.Tasks.CustomAction
{
}
