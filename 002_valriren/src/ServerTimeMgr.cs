/*
 * Stores one UTC start moment and expresses times as float seconds elapsed since it, or turns a
 * second offset back into a DateTime. SynTime must run first; until then m_startTime is
 * default(DateTime), and every result is measured from year 1.
 */
using System;
using UnityEngine;


public static class ServerTimeMgr
{
    private static DateTime m_startTime;
    /// <summary>
    /// Call on Application Start,斜槽时间，服务器时间和本机时间可能有偏差
    /// </summary>
    public static void SynTime()
    {
        m_startTime = DateTime.UtcNow.ToUniversalTime();
    }

    /// <summary>
    /// 获得相对时间，假设服务器时间为t时本地时间为0，那么现在的本地时间t'/.相对服务器时间为t-0=t，
    /// 起点为进入游戏时，单位为秒。
    /// </summary>
    /// <returns>返回相对服务器时间的相对时间。</returns>
    public static float GetServerTime()
    {
        var now = new DateTime();
        now = DateTime.UtcNow;
        return (float)(now - m_startTime).TotalSeconds;
    }

    public static float GetServerTime(DateTime time)
    {
        return (float)(time.ToUniversalTime() - m_startTime).TotalSeconds;
    }

    public static DateTime ConvertToServerTime(int deltaTime)
    {
        var time = m_startTime.Add(new TimeSpan(0, 0, 0, deltaTime));
        return time;
    }

    public static DateTime ConvertToServerTime(float deltaTime)
    {
        // The offset is rounded up to whole seconds, so 2.1 becomes 3 and 2.0 stays 2.
        return m_startTime.Add(new TimeSpan(0, 0, 0, Mathf.CeilToInt(deltaTime)));
    }
}
