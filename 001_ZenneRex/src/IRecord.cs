/// <summary>
/// A recorder of a lock-step game (ReplayManager): PvpEngine hands it each frame's commands and
/// the frame count while it is recording.
/// </summary>
public interface IRecord
{
    bool IsRecording();
    void AddCommands(int frame, PvpCommand[] commands);
    void SetFrameCount(int frameCount);
}
