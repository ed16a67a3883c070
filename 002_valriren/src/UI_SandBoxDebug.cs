/*
 * Shows a one-line sandbox debug readout in a label, refreshed every half second. Start reads the
 * sandbox data and keeps the first two players. Update records each frame's delta time into a
 * 20-slot ring buffer, and GetFPS averages that buffer. UpdateDebugPanel shows the current player,
 * the two unit counts, time since level load, FPS with frame milliseconds, and the engine pause
 * state.
 */
using UnityEngine;
using System.Text;
using valriren;

public class UI_SandBoxDebug : MonoBehaviour
{
    public UILabel debugLabel;

    private Player p1;
    private Player p2;

    private SandBoxData data;

    void Start()
    {
        data = LevelSingleton<SandBoxController>.Instance.data;
        // Both players are fetched only when at least two exist; otherwise p1 and p2 stay null and
        // the panel shows a count of 0 for each.
        if (data != null && data.players != null && data.players.Length >= 2 )
        {
            p1 = data.players[0];
            p2 = data.players[1];
        }

        // UpdateDebugPanel runs at once and then every 0.5 seconds, independent of the frame rate.
        InvokeRepeating("UpdateDebugPanel", 0, 0.5f); 
    }

    //计算平均FPS
    static readonly int bufferLength = 20;
    float[] frameTimeBuffer = new float[bufferLength];
    int buffIndex = 0;
    void Update()
    {
        // The index wraps at bufferLength, so the oldest of the last 20 frame times is
        // overwritten.
        frameTimeBuffer[buffIndex] = Time.deltaTime;
        buffIndex++;
        if (buffIndex >= bufferLength)
        {
            buffIndex = 0;
        }
    }

    float GetFPS()
    {
        float time = 0;
        int valideBufferLength = 0;
        for (int i = 0; i < frameTimeBuffer.Length; i++)
        {
            time += frameTimeBuffer[i]; 
            // Slots still zero from start-up are not counted, so early averages use only filled
            // frames; for example, 10 frames of 0.02 s give 10 / 0.2 = 50 FPS.
            if (frameTimeBuffer[i] > 0)
            {
                valideBufferLength++;
            }
        }

        // Guards the division when no frame time has been recorded yet; GetFPS then returns 0.
        if (time <= 0)
        {
            time = 1f;
        }
        return valideBufferLength / time;
    }

    void UpdateDebugPanel()
    {
        if (debugLabel == null)
        {
            return;
        }

        StringBuilder sb = new StringBuilder();
        string splitChar = "  ";
        //玩家
        sb.AppendFormat("{0}", (data.currentPlayerIndex == 0) ? "Player1" : "Player2");
        sb.Append(splitChar);

        int p1c = p1 == null ? 0 : p1.playerUnits.Count;
        int p2c = p2 == null ? 0 : p2.playerUnits.Count;

        sb.AppendFormat("{0}vs{1}", p1c, p2c);
        sb.Append(splitChar);
       
        sb.Append(valriren.UtilConvert.ToTimeString(Time.timeSinceLevelLoad));
        sb.Append(splitChar);

        int fps = (int)GetFPS();
        if (fps <= 0)
        {
            // A zero FPS is replaced by 100 so that 1000/fps cannot divide by zero; at 60 FPS the
            // integer division shows 16ms.
            fps = 100;
        }
        sb.AppendFormat("FPS:{0}({1}ms)", fps, 1000/fps);
        sb.Append(splitChar);

        sb.Append((PvpEngine.Paused) ? "Paused" : "Running");
         
        debugLabel.text = sb.ToString();
    }  
}
