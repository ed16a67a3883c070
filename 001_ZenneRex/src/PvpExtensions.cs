/*
 * Extension helpers for GameObject and WaitForSeconds. They build a slash-separated hierarchy
 * path, cached per object; pass a GameObject to PvpSyncBehaviour for its id; and read a
 * WaitForSeconds delay through reflection.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Reflection;

public static class PvpExtensions
{
    private static Hashtable _Object2Path = new Hashtable();
    public const BindingFlags kBindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static string GetPath(this GameObject current)
    {
        string path;
        // Paths are cached on first request and never removed, so a later rename or reparent still
        // returns the first path. A child "Gun" under root "Tank" gives "/Tank/Gun", and the
        // parent's path is cached along the way.
        if (_Object2Path.Contains(current))
        {
            path = (string)_Object2Path[current];
        }
        else
        {
            if(current.transform.parent == null)
            {
                path = "/" + current.name;
            }
            else
            {
                path = current.transform.parent.gameObject.GetPath() + "/" + current.name;
            }
            _Object2Path.Add(current, path);
        }
        return path;
    }

    public static int GetGoID(this GameObject current)
    {
        return PvpSyncBehaviour.GetGoID(current);
    }

    public static float GetTime(this WaitForSeconds current)
    {
        var Bindings = BindingFlags.NonPublic | BindingFlags.Instance;
        var type = current.GetType();
        // Reads the non-public m_Seconds field by reflection, since the wait length is not exposed
        // publicly.
        var field = type.GetField("m_Seconds", Bindings);
        var seconds = (float)field.GetValue(current);
        return seconds;
    }
}
