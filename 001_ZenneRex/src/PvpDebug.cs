/*
 * Collects log lines in two in-memory writers. Debug and Track write to one buffer only while
 * IsDebugOn is set, and ForceDebug writes to the other buffer regardless of that flag. Each line
 * gets the frame count appended and is prefixed with an indent string and a depth. A message
 * containing "<===" dedents before it is written and one containing "===>" indents after, so
 * paired enter and exit messages nest. Log2String drains the gated buffer as text, and Save
 * appends it to a per-process file before emptying both buffers.
 */
using System;
using System.Linq;
using System.Text;

using System.IO;
using UnityEngine;


public static class PvpDebug
{
    public static bool IsDebugOn = false;

    // 用于打Debug的文字缩进管理
    static string _indentStr = string.Empty;
    /// <summary>
    /// Depth can drop below zero on unmatched "&lt;===" messages, while the indent string stops
    /// shrinking once it is empty.
    /// </summary>
    static int _indent = 0;
    static string _indentStr_force = string.Empty;
    static int _indent_force = 0;

    // 保存日志的内存队列
    static StreamWriter memoryWriter_force = new StreamWriter(new MemoryStream());
    /// <summary>
    /// Used by Debug, Track, Log2String, Save and Clear; ForceDebug writes only to the forced
    /// writer.
    /// </summary>
    static StreamWriter memoryWriter = new StreamWriter(new MemoryStream());

    /// <summary>
    /// Resets only the gated buffer and its indent; the forced buffer and its depth are kept, and
    /// any unsaved gated text is dropped.
    /// </summary>
    public static void Reset()
    {
        _indent = 0;
        _indentStr = System.String.Empty;
        memoryWriter = new StreamWriter(new MemoryStream());
    }


    //------------------------  ForceDebug：与Debug不同的是不受总开关EnablePvpDebug和DisablePvpDebug的影响 ------------------------
    /// <summary>
    /// 相当于Debug的log，但是不受总开关影响。使用方法与Debug相同
    /// </summary>
    public static void ForceDebug(string msg)
    {
        msg += " Frame:" + PvpTime.frameCount;

        // Dedenting before the write aligns a closing line with its opening line; at depth 1, a
        // "<===" message is written as [0] with no indent.
        if (msg.Contains("<==="))
        {
            _indent_force--;
            if (_indentStr_force.Length >= 4)
                _indentStr_force = _indentStr_force.Substring(0, _indentStr_force.Length - 4);
        }

        memoryWriter_force.WriteLine (_indentStr_force + "[" + _indent_force + "] " + msg);

        // Indenting after the write keeps the opening line at the outer level; a message with both
        // markers is written one level out and ends at its original depth.
        if (msg.Contains("===>"))
        {
            _indent_force++;
            _indentStr_force += "    ";
        }

        memoryWriter_force.Flush ();
    }


    //------------------------  所有动作的Debug ------------------------
    /// <summary>
    /// 相当于Debug的log，但是受总开关（EnablePvpDebug和DisablePvpDebug）的影响
    /// </summary>
    public static void Debug(string msg)
    {
        // Returns before the frame suffix or indent bookkeeping, so nesting depth is not tracked
        // while logging is off.
        if (!IsDebugOn)
            return;

        msg += " Frame:" + PvpTime.frameCount;


        if (msg.Contains("<==="))
        {
            _indent--;
            if (_indentStr.Length >= 4)
                _indentStr = _indentStr.Substring(0, _indentStr.Length - 4);
        }

        memoryWriter.WriteLine(_indentStr + "[" + _indent + "] " + msg);

        if (msg.Contains("===>"))
        {
            _indent++;
            _indentStr += "    ";
        }

        // Log2String, Save and Clear read the MemoryStream directly, so text must be flushed out
        // of the writer before they run.
        memoryWriter.Flush();
    }

    /// <summary>
    /// 跟踪调试。比Debug多记录调用栈。警示：这个调用非常费性能，慎用。
    /// </summary>
    /// <param name="msg"></param>
    public static void Track(string msg)
    {
        if (!IsDebugOn)
            return;

        msg += " Frame:" + PvpTime.frameCount;


        if (msg.Contains("<==="))
        {
            _indent--;
            if (_indentStr.Length >= 4)
                _indentStr = _indentStr.Substring(0, _indentStr.Length - 4);
        }

        memoryWriter.WriteLine(_indentStr + "[" + _indent + "] " + msg);

        if (msg.Contains("===>"))
        {
            _indent++;
            _indentStr += "    ";
        }

        // Track additionally writes the current call stack after its line, so each call costs far
        // more than Debug.
        var dumpTrace = System.Environment.StackTrace.ToString();
        // 将调用栈中到Assets目录为止的路径替换为简短名称
        String patn = @"\bin .*?[\\/]Assets\b";
        // Case-insensitive; "at X () in C:\proj\Assets\Foo.cs:12" becomes "at X () bin
        // Assets\Foo.cs:12".
        dumpTrace = System.Text.RegularExpressions.Regex.Replace(dumpTrace, patn, @"bin Assets", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        memoryWriter.WriteLine("------------------------ CallStack ----------------");
        memoryWriter.WriteLine(dumpTrace + "\n");

        memoryWriter.Flush();
    }

    // 将Log队列中保存的log导出并清空队列
    public static string Log2String()
    {
        MemoryStream memoryStream = memoryWriter.BaseStream as MemoryStream;
        string result =  System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
        // Truncating and rewinding lets the writer refill the same stream from the start.
        memoryStream.SetLength(0);
        memoryStream.Seek(0, SeekOrigin.Begin);

        return result;
    }

    public static void Save()
    {
        MemoryStream memoryStream = memoryWriter.BaseStream as MemoryStream;
        MemoryStream memoryStreamForced = memoryWriter_force.BaseStream as MemoryStream;

        string savingPath = "/tmp";
        // Overrides the "/tmp" value assigned just above it.
        savingPath = Application.persistentDataPath;

        // Nothing is written when the buffer is empty or the folder is missing; FileMode.Append
        // keeps earlier saves in debug.<process id>.log.
        if (memoryStream.Length > 0 && Directory.Exists(savingPath))
        {
            FileStream fileStream = new FileStream(savingPath + "/debug." + System.Diagnostics.Process.GetCurrentProcess().Id + ".log", FileMode.Append);
            memoryStream.WriteTo(fileStream);
            fileStream.Close();
        }

        // Both buffers are emptied even when no file was written.
        memoryStream.Seek(0, SeekOrigin.Begin);
        memoryStream.SetLength(0);
        memoryStreamForced.Seek(0, SeekOrigin.Begin);
        memoryStreamForced.SetLength(0);
    }

    /// <summary>
    /// 开启Pvp的Log调试功能
    /// </summary>
    public static void EnablePvpDebug()
    {
        // Turning logging on discards earlier gated text and resets its nesting depth.
        Reset();
        IsDebugOn = true;
    }

    /// <summary>
    /// 关闭Pvp的Log调试功能
    /// </summary>
    public static void DisablePvpDebug()
    {
        // Buffered text stays in memory until Log2String, Save or Clear.
        IsDebugOn = false;
    }

    /// <summary>
    /// 清空保存的Log队列
    /// </summary>
    public static void Clear()
    {
        // Empties both buffers the same way Save does, without writing a file.
        MemoryStream memoryStream = memoryWriter.BaseStream as MemoryStream;
        MemoryStream memoryStreamForced = memoryWriter_force.BaseStream as MemoryStream;
        memoryStream.Seek(0, SeekOrigin.Begin);
        memoryStream.SetLength(0);
        memoryStreamForced.Seek(0, SeekOrigin.Begin);
        memoryStreamForced.SetLength(0);
    }
}
