// Stand-in for 2D Toolkit's tk2dSpriteAnimation, tk2dSpriteAnimationClip and tk2dSpriteAnimationFrame: the clip library that tk2dSpriteAnimator plays.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
    public tk2dSpriteCollectionData spriteCollection;
    public int spriteId;

    /// <summary>
    /// A frame with triggerEvent set raises the animator's AnimationEventTriggered when it is reached.
    /// </summary>
    public bool triggerEvent = false;
    public string eventInfo = "";
    public int eventInt = 0;
    public float eventFloat = 0f;

    public void CopyFrom(tk2dSpriteAnimationFrame source)
    {
        spriteCollection = source.spriteCollection;
        spriteId = source.spriteId;
        triggerEvent = source.triggerEvent;
        eventInfo = source.eventInfo;
        eventInt = source.eventInt;
        eventFloat = source.eventFloat;
    }
}

[System.Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        LoopSection,
        Once,
        PingPong,
        RandomFrame,
        RandomLoop,
        Single,
    }

    public string name = "Default";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public int loopStart = 0;
    public WrapMode wrapMode = WrapMode.Loop;

    /// <summary>
    /// This project's 2D Toolkit lets a sub-animation take its parent sprite's colour with it.
    /// </summary>
    public bool followParentVectorColor = false;

    /// <summary>
    /// A clip with no name or no frames.
    /// </summary>
    public bool Empty
    {
        get { return name.Length == 0 || frames == null || frames.Length == 0; }
    }

    /// <summary>
    /// Copies the settings and a copy of every frame.
    /// </summary>
    public void CopyFrom(tk2dSpriteAnimationClip source)
    {
        name = source.name;
        if (source.frames == null)
        {
            frames = null;
        }
        else
        {
            frames = new tk2dSpriteAnimationFrame[source.frames.Length];
            for (int i = 0; i < frames.Length; ++i)
            {
                if (source.frames[i] != null)
                {
                    frames[i] = new tk2dSpriteAnimationFrame();
                    frames[i].CopyFrom(source.frames[i]);
                }
            }
        }
        fps = source.fps;
        loopStart = source.loopStart;
        wrapMode = source.wrapMode;
        followParentVectorColor = source.followParentVectorColor;
    }
}

public class tk2dSpriteAnimation : MonoBehaviour
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        for (int i = 0; i < clips.Length; ++i)
        {
            if (clips[i] != null && clips[i].name == name)
            {
                return clips[i];
            }
        }
        return null;
    }

    public tk2dSpriteAnimationClip GetClipById(int id)
    {
        return (id >= 0 && id < clips.Length && clips[id] != null && !clips[id].Empty) ? clips[id] : null;
    }
}
