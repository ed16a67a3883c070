/*
 * Times named code sections and reports, for each key, how many times it ran and its average
 * milliseconds. The static Begin, End and Reset calls go to one component, which is created on a
 * new GameObject the first time any of them is used. Begin stores a key and a start time, End adds
 * the elapsed time to that key's totals, and only one section is open at a time. On-screen buttons
 * log the totals and write them to a text file, or clear them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class CodeTest : MonoBehaviour
{
    class TestInfo
    {
        public int count;
        public double cost;
    }

    /// <summary>
    /// Start time of the open section, set by TestBegin and read by TestEnd.
    /// </summary>
    private DateTime record;

    private Dictionary<string, TestInfo> TestDic = new Dictionary<string, TestInfo>();

    /// <summary>
    /// An empty string means no section is open, and both TestBegin and TestEnd branch on this.
    /// </summary>
    string currentKey = string.Empty;

    static CodeTest instance = null;
    static CodeTest Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject g = new GameObject();
                g.name = "TestModel";
                instance = g.AddComponent<CodeTest>();
            }
            return instance;
        }
    }

    public static void Begin(string key)
    {
        Instance.TestBegin(key);
    }

    public static void End()
    {
        Instance.TestEnd();
    }

    public static void Reset()
    {
        Instance.TestReset();
    }

    void TestBegin(string key)
    {
        // Sections do not nest. Begin("a") followed by Begin("b") records the time for "a" up to
        // the moment "b" starts.
        if (!string.IsNullOrEmpty(currentKey))
        {
            TestEnd();
        }
        currentKey = key;
        record = DateTime.Now;
    }

    void TestEnd()
    {
        // Calling End with no open section records nothing.
        if (string.IsNullOrEmpty(currentKey))
        {
            return;
        }
        TimeSpan span = DateTime.Now - record;
        if (TestDic.ContainsKey(currentKey))
        {
            TestDic[currentKey].count++;
            TestDic[currentKey].cost += span.TotalMilliseconds;
        }
        else
        {
            TestInfo info = new TestInfo();
            info.count = 1;
            info.cost = span.TotalMilliseconds;
            TestDic.Add(currentKey, info);
        }
        currentKey = string.Empty;
    }

    void TestReset()
    {
        // Drops the open section without adding its time to the totals.
        currentKey = string.Empty;
    }

    void Clear()
    {
        TestDic.Clear();
    }


    void Output()
    {
        Debug.Log("Result");
        int total = 0;
        foreach (string k in TestDic.Keys)
        {
            // The average is cost divided by count, and every stored key has a count of at least
            // 1.
            Debug.Log(k + " : " + TestDic[k].count + " , " + TestDic[k].cost/TestDic[k].count);
            total += TestDic[k].count;
        }
        // Writes the file two folders above the data folder, replacing any earlier report.
        string path = Application.dataPath + "/../../Output.txt";
        StreamWriter writer = File.CreateText(path);

        writer.WriteLine("Report\n");

        writer.WriteLine("Summary:\n");

        writer.WriteLine("Total Test : " + total + "\n");

        writer.WriteLine("Name : Test times , Average Time(ms)\n");

        foreach (string k in TestDic.Keys)
        {
            writer.WriteLine(k + " : " + TestDic[k].count + " , " + TestDic[k].cost / TestDic[k].count);
        }

        // Writes keys, then counts, then averages as three blocks separated by blank lines, all in
        // the same dictionary order so they line up as columns.
        writer.WriteLine("\nFor Excel Copy:\n");

        foreach (string k in TestDic.Keys)
        {
            writer.WriteLine(k);
        }

        writer.WriteLine(string.Empty);

        foreach (string k in TestDic.Keys)
        {
            writer.WriteLine(TestDic[k].count);
        }

        writer.WriteLine(string.Empty);

        foreach (string k in TestDic.Keys)
        {
            writer.WriteLine(TestDic[k].cost / TestDic[k].count);
        }

        writer.Close();
    }

    void OnGUI()
    {
        // Because of the else-if, Clear is only drawn and checked in a frame where Result was not
        // clicked.
        if (GUI.Button(new Rect(0,0,50,50),"Result"))
        {
            Output();
        }
        else if (GUI.Button(new Rect(50, 0, 50, 50), "Clear"))
        {
            Clear();
        }
    }

}
