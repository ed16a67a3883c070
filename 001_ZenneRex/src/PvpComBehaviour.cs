/// <summary>
/// A behaviour whose per-frame calls come from PvpEngine instead of from Unity. PvpEngine keeps
/// registered behaviours in arrays and calls ComUpdate, then ComLateUpdate, from its LateUpdate
/// every Unity frame, in registration order, so every client runs them in the same order.
/// An index of -1 means not registered (see PvpEngine.registerUpdate).
/// </summary>
public class PvpComBehaviour : PvpSyncBehaviour
{
    /// <summary>
    /// Not serialized, so a copy made with Instantiate registers itself anew.
    /// </summary>
    [System.NonSerialized]
    public int comUpdateIndex = -1;
    [System.NonSerialized]
    public int comLateUpdateIndex = -1;

    public virtual void ComUpdate()
    {
    }

    public virtual void ComLateUpdate()
    {
    }
}
