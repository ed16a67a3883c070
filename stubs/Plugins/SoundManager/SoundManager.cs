// Stand-in for antilunchbox's SoundManager: keeps the mute settings; plays no sound.
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    static bool mMutedSFX = false;
    static bool mMutedMusic = false;

    public static void MuteSFX(bool toggle)
    {
        mMutedSFX = toggle;
    }

    public static void MuteMusic(bool toggle)
    {
        mMutedMusic = toggle;
    }

    public static bool IsSFXMuted()
    {
        return mMutedSFX;
    }

    /// <summary>
    /// No sound is played.
    /// </summary>
    public static void PlayImmediately(AudioClip clip, bool loop)
    {
    }
}
