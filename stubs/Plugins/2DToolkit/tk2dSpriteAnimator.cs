// Stand-in for 2D Toolkit's tk2dSpriteAnimator (this project's copy derives from PvpSyncBehaviour): plays a clip on the frames, sets the sprite of each frame, raises frame events and calls AnimationCompleted when a Once clip ends.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteAnimator : PvpSyncBehaviour
{
    [SerializeField]
    tk2dSpriteAnimation library;
    [SerializeField]
    int defaultClipId = 0;
    public bool playAutomatically = false;

    /// <summary>
    /// This project's copy scales the playing speed with it (1 is the clip's own rate).
    /// </summary>
    public float speedParam = 1f;

    /// <summary>
    /// This project's copy marks the animator of a unit's shadow with it.
    /// </summary>
    public bool bShadowAnim = false;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

    tk2dSpriteAnimationClip currentClip;
    float clipTime = 0f;
    float clipFps = -1f;
    int previousFrame = -1;
    bool playing = false;
    tk2dBaseSprite _sprite;

    public tk2dSpriteAnimation Library
    {
        get { return library; }
        set { library = value; }
    }

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return (library != null) ? library.GetClipById(defaultClipId) : null; }
    }

    public tk2dBaseSprite Sprite
    {
        get
        {
            if (_sprite == null)
            {
                _sprite = GetComponent<tk2dBaseSprite>();
            }
            return _sprite;
        }
    }

    public tk2dSpriteAnimationClip CurrentClip
    {
        get { return currentClip; }
    }

    public bool Playing
    {
        get { return playing; }
    }

    /// <summary>
    /// Time into the clip, in frames.
    /// </summary>
    public float ClipTime
    {
        get { return clipTime; }
        set { clipTime = value; }
    }

    public int CurrentFrame
    {
        get { return (previousFrame < 0) ? 0 : previousFrame; }
    }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        return (library != null) ? library.GetClipByName(name) : null;
    }

    public bool IsPlaying(tk2dSpriteAnimationClip clip)
    {
        return playing && currentClip != null && currentClip == clip;
    }

    /// <summary>
    /// This project's copy hands out the attach points of the animated object (none without a
    /// tk2dSpriteAttachPoint).
    /// </summary>
    public List<Transform> attachPoints
    {
        get
        {
            tk2dSpriteAttachPoint ap = GetComponent<tk2dSpriteAttachPoint>();
            return (ap != null) ? ap.attachPoints : new List<Transform>();
        }
    }

    /// <summary>
    /// The attach point of that name on the animated object.
    /// </summary>
    public Transform GetAttachPoint(string name)
    {
        return FindAttachPoint(attachPoints, name);
    }

    /// <summary>
    /// The attach point of that name on the object or any child.
    /// </summary>
    public Transform GetAttachPointInChild(string name)
    {
        tk2dSpriteAttachPoint[] all = GetComponentsInChildren<tk2dSpriteAttachPoint>();
        for (int i = 0; i < all.Length; ++i)
        {
            Transform t = FindAttachPoint(all[i].attachPoints, name);
            if (t != null)
            {
                return t;
            }
        }
        return null;
    }

    static Transform FindAttachPoint(List<Transform> points, string name)
    {
        for (int i = 0; i < points.Count; ++i)
        {
            Transform t = points[i];
            if (t != null && t.name == name)
            {
                return t;
            }
        }
        return null;
    }

    void Start()
    {
        if (playAutomatically)
        {
            Play(DefaultClip);
        }
    }

    void LateUpdate()
    {
        UpdateAnimation(Time.deltaTime);
    }

    /// <summary>
    /// Plays the current clip again, or the default clip if there is none.
    /// </summary>
    public void Play()
    {
        Play(currentClip != null ? currentClip : DefaultClip);
    }

    public void Play(string name)
    {
        Play(GetClipByName(name));
    }

    public void Play(tk2dSpriteAnimationClip clip)
    {
        PlayFromFrame(clip, 0);
    }

    /// <summary>
    /// Starts the clip at the frame; a Single clip or a clip of one frame only shows it.
    /// </summary>
    public void PlayFromFrame(tk2dSpriteAnimationClip clip, int frame)
    {
        if (clip == null || clip.Empty)
        {
            return;
        }
        currentClip = clip;
        clipFps = clip.fps;
        clipTime = frame;
        previousFrame = -1;
        if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Single || clip.frames.Length == 1)
        {
            playing = false;
            SetFrameInternal(Mathf.Min(frame, clip.frames.Length - 1));
            ProcessEvents(previousFrame - 1, previousFrame, 1);
            return;
        }
        playing = true;
        SetFrameInternal(Mathf.Min(frame, clip.frames.Length - 1));
        ProcessEvents(previousFrame - 1, previousFrame, 1);
    }

    public void Stop()
    {
        playing = false;
    }

    /// <summary>
    /// Stops and shows the first frame of the clip.
    /// </summary>
    public void StopAndResetFrame()
    {
        if (currentClip != null && !currentClip.Empty)
        {
            SetFrameInternal(0);
        }
        Stop();
    }

    /// <summary>
    /// Moves the clip on by deltaTime seconds at its rate times speedParam.
    /// </summary>
    public void UpdateAnimation(float deltaTime)
    {
        if (!playing || currentClip == null || currentClip.Empty)
        {
            return;
        }
        clipTime += deltaTime * clipFps * speedParam;
        int length = currentClip.frames.Length;
        int lastFrame = previousFrame;

        switch (currentClip.wrapMode)
        {
            case tk2dSpriteAnimationClip.WrapMode.Loop:
            case tk2dSpriteAnimationClip.WrapMode.RandomLoop:
            {
                int currFrame = (int)clipTime % length;
                SetFrameInternal(currFrame);
                if (currFrame < lastFrame)
                {
                    ProcessEvents(lastFrame, length - 1, 1);
                    ProcessEvents(-1, currFrame, 1);
                }
                else
                {
                    ProcessEvents(lastFrame, currFrame, 1);
                }
                break;
            }
            case tk2dSpriteAnimationClip.WrapMode.LoopSection:
            {
                int currFrame = (int)clipTime;
                int loopStart = Mathf.Clamp(currentClip.loopStart, 0, length - 1);
                if (currFrame >= length)
                {
                    int loopLength = length - loopStart;
                    currFrame = loopStart + (currFrame - loopStart) % loopLength;
                }
                SetFrameInternal(currFrame);
                if (currFrame < lastFrame)
                {
                    ProcessEvents(lastFrame, length - 1, 1);
                    ProcessEvents(loopStart - 1, currFrame, 1);
                }
                else
                {
                    ProcessEvents(lastFrame, currFrame, 1);
                }
                break;
            }
            case tk2dSpriteAnimationClip.WrapMode.PingPong:
            {
                int period = (length > 1) ? 2 * length - 2 : 1;
                int currFrame = (int)clipTime % period;
                if (currFrame >= length)
                {
                    currFrame = period - currFrame;
                }
                SetFrameInternal(currFrame);
                if (currFrame != lastFrame)
                {
                    ProcessEvents(currFrame - 1, currFrame, 1);
                }
                break;
            }
            case tk2dSpriteAnimationClip.WrapMode.RandomFrame:
            case tk2dSpriteAnimationClip.WrapMode.Once:
            {
                int currFrame = (int)clipTime;
                if (currFrame >= length)
                {
                    SetFrameInternal(length - 1);
                    ProcessEvents(lastFrame, length - 1, 1);
                    playing = false;
                    if (AnimationCompleted != null)
                    {
                        AnimationCompleted(this, currentClip);
                    }
                }
                else
                {
                    SetFrameInternal(currFrame);
                    ProcessEvents(lastFrame, currFrame, 1);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows the frame's sprite.
    /// </summary>
    void SetFrameInternal(int currFrame)
    {
        if (previousFrame != currFrame)
        {
            tk2dSpriteAnimationFrame frame = currentClip.frames[currFrame];
            tk2dBaseSprite sprite = Sprite;
            if (sprite != null && frame != null)
            {
                if (frame.spriteCollection != null && sprite.Collection != frame.spriteCollection)
                {
                    sprite.Collection = frame.spriteCollection;
                }
                sprite.spriteId = frame.spriteId;
            }
            previousFrame = currFrame;
        }
    }

    /// <summary>
    /// Raises AnimationEventTriggered for each frame after start up to and including last that has
    /// triggerEvent set.
    /// </summary>
    void ProcessEvents(int start, int last, int direction)
    {
        if (AnimationEventTriggered == null || start == last)
        {
            return;
        }
        for (int frame = start + direction; frame <= last; frame += direction)
        {
            if (frame < 0 || frame >= currentClip.frames.Length)
            {
                continue;
            }
            tk2dSpriteAnimationFrame f = currentClip.frames[frame];
            if (f != null && f.triggerEvent)
            {
                AnimationEventTriggered(this, currentClip, frame);
            }
        }
    }
}
