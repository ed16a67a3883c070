/*
 * Chooses whether a trigger listener reacts every time or only once.
 */
namespace NodeCanvas.Conditions
{
    public enum TriggerListenerMode
    {
        always = 0,
        once = 1
    }
}
