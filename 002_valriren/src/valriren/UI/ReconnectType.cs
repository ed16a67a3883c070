/*
 * Reconnect reasons, where Offline aliases DeviceOffLine (0).
 */
using UnityEngine;

namespace valriren.UI
{
    public enum ReconnectType
    {
        DeviceOffLine,
        OtherDeviceOnline,
        Offline = DeviceOffLine,
    }
} // namespace valriren.UI
