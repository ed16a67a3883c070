/*
 * Declares the task-ended callback and the choices for when tasks are reordered.
 */
namespace UnityThreading
{
    public delegate void TaskEndedEventHandler(Task sender);

    public enum TaskSortingSystem
    {
        NeverReorder = 0,
        ReorderWhenAdded = 1,
        ReorderWhenExecuted = 2
    }
}
