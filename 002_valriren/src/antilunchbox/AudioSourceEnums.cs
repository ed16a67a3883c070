/*
 * Defines the options for driving an audio source: the action to take (play, loop, capped play or
 * stop), the standard event that triggers it, and where its clip comes from.
 */
namespace antilunchbox
{
    public enum AudioSourceAction
    {
        None = 0,
        Play = 1,
        PlayLoop = 2,
        PlayCapped = 3,
        Stop = 4
    }

    public enum AudioSourceStandardEvent
    {
        OnStart = 0,
        OnVisible = 1,
        OnInvisible = 2,
        OnCollisionEnter = 3,
        OnCollisionExit = 4,
        OnTriggerEnter = 5,
        OnTriggerExit = 6,
        OnMouseEnter = 7,
        OnMouseClick = 8,
        OnEnable = 9,
        OnDisable = 10,
        /// <summary>
        /// The 2D physics events follow the 3D ones as separate values.
        /// </summary>
        OnCollisionEnter2D = 11,
        OnCollisionExit2D = 12,
        OnTriggerEnter2D = 13,
        OnTriggerExit2D = 14,
        OnParticleCollision = 15
    }

    public enum ClipType
    {
        AudioClip = 0,
        ClipFromSoundManager = 1,
        ClipFromGroup = 2
    }
}
