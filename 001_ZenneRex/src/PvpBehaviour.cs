using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's logic behaviours. Subclasses put their per-frame code in RealUpdate and
/// RealLateUpdate instead of Update and LateUpdate: these run only on frames in which PvpEngine
/// ran a logical frame (PvpEngine.SkipUnityFrame is false), and only while the behaviour is
/// active and enabled. A behaviour is registered with PvpEngine when it wakes, and only for the
/// calls that its type overrides.
/// </summary>
public class PvpBehaviour : PvpComBehaviour
{
    /// <summary>
    /// Per type, whether RealUpdate and RealLateUpdate are overridden; looked up once per type.
    /// </summary>
    private static readonly Dictionary<Type, OverrideStatus> s_UpdateOverrides = new Dictionary<Type, OverrideStatus>();
    private static readonly Dictionary<Type, OverrideStatus> s_LateUpdateOverrides = new Dictionary<Type, OverrideStatus>();

    /// <summary>
    /// Hides PvpSyncBehaviour.Awake so that Unity calls this one: the id and RealAwake come first,
    /// then the registration with PvpEngine.
    /// </summary>
    protected new void Awake()
    {
        base.Awake();

        if (IsOverridden("RealUpdate", s_UpdateOverrides))
        {
            PvpEngine.registerUpdate(this);
        }
        if (IsOverridden("RealLateUpdate", s_LateUpdateOverrides))
        {
            PvpEngine.registerLateUpdate(this);
        }
    }

    private bool IsOverridden(string methodName, Dictionary<Type, OverrideStatus> cache)
    {
        var type = GetType();
        OverrideStatus status;
        if (!cache.TryGetValue(type, out status))
        {
            var method = type.GetMethod(methodName, PvpExtensions.kBindingFlags, null, Type.EmptyTypes, null);
            status = method.DeclaringType != typeof(PvpBehaviour) ? OverrideStatus.Overridden : OverrideStatus.NotOverridden;
            cache.Add(type, status);
        }
        return status == OverrideStatus.Overridden;
    }

    public override void ComUpdate()
    {
        if (PvpEngine.SkipUnityFrame || !isActiveAndEnabled)
        {
            return;
        }
        RealUpdate();
    }

    public override void ComLateUpdate()
    {
        if (PvpEngine.SkipUnityFrame || !isActiveAndEnabled)
        {
            return;
        }
        RealLateUpdate();
    }

    protected virtual void RealUpdate()
    {
    }

    protected virtual void RealLateUpdate()
    {
    }
}
