// Stand-in for TNet's TNObject and RFC: remote function calls by name, sent through the channel and run on the object with the same uid.
using System;
using System.IO;
using System.Reflection;
using TNet;
using UnityEngine;

/// <summary>
/// Marks a method that a TNObject on the same object may call remotely.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public sealed class RFC : Attribute
{
    public int id;

    public RFC(int rid)
    {
        id = rid;
    }
}

/// <summary>
/// Sends calls of the [RFC] methods of the scripts on its object to the channel; each player runs
/// them when they come back. Outside a channel a call runs at once.
/// </summary>
public class TNObject : MonoBehaviour
{
    private static readonly System.Collections.Generic.List<TNObject> s_Objects = new System.Collections.Generic.List<TNObject>();

    public uint uid;

    private void Awake()
    {
        s_Objects.Add(this);
    }

    private void OnDestroy()
    {
        s_Objects.Remove(this);
    }

    public void Send(string rfcName, Target target, params object[] objs)
    {
        if (!TNManager.isInChannel)
        {
            Call(rfcName, objs);
            return;
        }
        BinaryWriter writer = TNManager.BeginSend(Packet.ForwardToAllSaved);
        writer.Write(uid);
        writer.Write(rfcName);
        writer.WriteArray(objs);
        TNManager.EndSend();
    }

    internal static void Execute(uint objectID, string funcName, object[] args)
    {
        for (int i = 0; i < s_Objects.Count; i++)
        {
            if (s_Objects[i].uid == objectID)
            {
                s_Objects[i].Call(funcName, args);
                return;
            }
        }
        Debug.LogWarning("TNet: no TNObject with uid " + objectID + " for " + funcName);
    }

    private void Call(string funcName, object[] args)
    {
        MonoBehaviour[] behaviours = GetComponents<MonoBehaviour>();
        for (int i = 0; i < behaviours.Length; i++)
        {
            MethodInfo[] methods = behaviours[i].GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            for (int j = 0; j < methods.Length; j++)
            {
                if (methods[j].Name == funcName && methods[j].IsDefined(typeof(RFC), true))
                {
                    methods[j].Invoke(behaviours[i], args);
                    return;
                }
            }
        }
        Debug.LogWarning("TNet: no RFC " + funcName + " on " + name);
    }
}
