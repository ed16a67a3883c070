// Stand-in for iTween (this project's copy derives from PvpSyncBehaviour): moves, scales, rotates, shakes or tweens a value on the frames over its time, then sends oncomplete.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : PvpSyncBehaviour
{
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch,
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong,
    }

    /// <summary>
    /// The running tweens, in start order.
    /// </summary>
    static List<iTween> tweens = new List<iTween>();

    string mType;
    string mName;
    Hashtable mArgs;
    float mTime;
    float mDelay;
    EaseType mEaseType;
    LoopType mLoopType;
    bool mIsLocal;
    bool mIsRunning;
    bool mReverse;
    float mRunningTime;
    float mPercentage;

    // Start and end of the tweened value; a path keeps its points instead.
    Vector3 mFrom;
    Vector3 mTo;
    Vector3[] mPath;
    Color mFromColor;
    Color mToColor;
    int mValueKind;

    /// <summary>
    /// Pairs of key and value into a table.
    /// </summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            hashTable.Add(args[i], args[i + 1]);
        }
        return hashTable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", false);
    }

    /// <summary>
    /// Puts the object at the given position at once and tweens it back to where it was.
    /// </summary>
    public static void MoveFrom(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", true);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", false);
    }

    /// <summary>
    /// Scales by "amount", axis by axis.
    /// </summary>
    public static void ScaleBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "scaleby", false);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", false);
    }

    /// <summary>
    /// Tweens "from" to "to" (float, Vector2, Vector3 or Color) and hands each value to onupdate.
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value", false);
    }

    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Launch(target, args, "shakeposition", false);
    }

    public static void ShakeRotation(GameObject target, Hashtable args)
    {
        Launch(target, args, "shakerotation", false);
    }

    /// <summary>
    /// Draws a gizmo in the editor; nothing is drawn here.
    /// </summary>
    public static void DrawPath(Vector3[] path)
    {
    }

    /// <summary>
    /// Stops every tween on the object.
    /// </summary>
    public static void Stop(GameObject target)
    {
        iTween[] found = target.GetComponents<iTween>();
        for (int i = 0; i < found.Length; ++i)
        {
            found[i].Dispose();
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        iTween[] found = target.GetComponents<iTween>();
        for (int i = 0; i < found.Length; ++i)
        {
            if (found[i].mName == name)
            {
                found[i].Dispose();
            }
        }
    }

    public static void StopByName(string name)
    {
        for (int i = tweens.Count - 1; i >= 0; --i)
        {
            if (i < tweens.Count && tweens[i].mName == name)
            {
                tweens[i].Dispose();
            }
        }
    }

    /// <summary>
    /// Adds the tween component ("classtype" may name a subclass) and hands it the arguments.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, string type, bool from)
    {
        Type classType = args.Contains("classtype") ? (Type)args["classtype"] : typeof(iTween);
        iTween tween = (iTween)target.AddComponent(classType);
        tween.Init(type, args, from);
    }

    void Init(string type, Hashtable args, bool from)
    {
        mType = type;
        mArgs = args;
        mName = args.Contains("name") ? (string)args["name"] : null;
        mDelay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        mTime = args.Contains("time") ? Convert.ToSingle(args["time"]) : 1f;
        mEaseType = args.Contains("easetype") ? ReadEaseType(args["easetype"]) : EaseType.easeOutExpo;
        mLoopType = args.Contains("looptype") ? ReadLoopType(args["looptype"]) : LoopType.none;
        mIsLocal = args.Contains("islocal") && (bool)args["islocal"];
        tweens.Add(this);

        if (from)
        {
            // MoveFrom: the object jumps to the given position and tweens back to where it was.
            Vector3 start = Position;
            Position = (Vector3)args["position"];
            mArgs = (Hashtable)args.Clone();
            mArgs["position"] = start;
        }
    }

    static EaseType ReadEaseType(object value)
    {
        if (value is EaseType)
        {
            return (EaseType)value;
        }
        return (EaseType)Enum.Parse(typeof(EaseType), (string)value, true);
    }

    static LoopType ReadLoopType(object value)
    {
        if (value is LoopType)
        {
            return (LoopType)value;
        }
        return (LoopType)Enum.Parse(typeof(LoopType), (string)value, true);
    }

    Vector3 Position
    {
        get { return mIsLocal ? transform.localPosition : transform.position; }
        set
        {
            if (mIsLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    Vector3 Rotation
    {
        get { return mIsLocal ? transform.localEulerAngles : transform.eulerAngles; }
        set
        {
            if (mIsLocal)
            {
                transform.localEulerAngles = value;
            }
            else
            {
                transform.eulerAngles = value;
            }
        }
    }

    void Start()
    {
        if (mType == null)
        {
            return;
        }
        if (mDelay <= 0f)
        {
            TweenStart();
        }
    }

    /// <summary>
    /// Takes the start and end values, stops older tweens of the same kind on the object and
    /// sends onstart.
    /// </summary>
    void TweenStart()
    {
        ConflictCheck();
        GenerateTargets();
        mIsRunning = true;
        CallBack("onstart", null);
        if (mTime <= 0f)
        {
            TweenComplete();
        }
    }

    void ConflictCheck()
    {
        iTween[] found = GetComponents<iTween>();
        for (int i = 0; i < found.Length; ++i)
        {
            iTween other = found[i];
            if (other != this && other.mIsRunning && other.mType == mType)
            {
                other.Dispose();
            }
        }
    }

    void GenerateTargets()
    {
        switch (mType)
        {
            case "move":
                mFrom = Position;
                if (mArgs.Contains("path"))
                {
                    Vector3[] points = (Vector3[])mArgs["path"];
                    mPath = new Vector3[points.Length + 2];
                    Array.Copy(points, 0, mPath, 1, points.Length);
                    // The first given path point is overwritten by the current position. iTween,
                    // with "movetopath" left at its default of true, instead puts the current
                    // position ahead of the whole path.
                    mPath[1] = mFrom;
                    mPath[0] = mPath[1] + (mPath[1] - mPath[2]);
                    mPath[mPath.Length - 1] = mPath[mPath.Length - 2] + (mPath[mPath.Length - 2] - mPath[mPath.Length - 3]);
                    mTo = points[points.Length - 1];
                }
                else
                {
                    // Only a Vector3 "position" is read. iTween also takes a Transform, or
                    // separate "x", "y" and "z" values, and either of those makes this cast throw
                    // here.
                    mTo = (Vector3)mArgs["position"];
                }
                if (mArgs.Contains("speed"))
                {
                    mTime = Vector3.Distance(mFrom, mTo) / Convert.ToSingle(mArgs["speed"]);
                }
                break;
            case "scale":
                mFrom = transform.localScale;
                mTo = (Vector3)mArgs["scale"];
                break;
            case "scaleby":
                mFrom = transform.localScale;
                mTo = mArgs.Contains("amount") ? Vector3.Scale(mFrom, (Vector3)mArgs["amount"]) : mFrom;
                break;
            case "rotate":
                mFrom = Rotation;
                // A Transform, which iTween also accepts for "rotation", makes this cast throw
                // here.
                mTo = (Vector3)mArgs["rotation"];
                // The shorter way round on each axis.
                mTo = new Vector3(ShortAngle(mFrom.x, mTo.x), ShortAngle(mFrom.y, mTo.y), ShortAngle(mFrom.z, mTo.z));
                break;
            case "shakeposition":
                mFrom = Position;
                mTo = (Vector3)mArgs["amount"];
                break;
            case "shakerotation":
                mFrom = Rotation;
                mTo = (Vector3)mArgs["amount"];
                break;
            case "value":
                object from = mArgs["from"];
                object to = mArgs["to"];
                if (from is Color)
                {
                    mValueKind = 3;
                    mFromColor = (Color)from;
                    mToColor = (Color)to;
                }
                else if (from is Vector3)
                {
                    mValueKind = 2;
                    mFrom = (Vector3)from;
                    mTo = (Vector3)to;
                }
                else if (from is Vector2)
                {
                    mValueKind = 1;
                    mFrom = (Vector2)from;
                    mTo = (Vector2)to;
                }
                else
                {
                    mValueKind = 0;
                    mFrom = new Vector3(Convert.ToSingle(from), 0f, 0f);
                    mTo = new Vector3(Convert.ToSingle(to), 0f, 0f);
                }
                break;
        }
    }

    static float ShortAngle(float from, float to)
    {
        float delta = Mathf.Repeat(to - from + 180f, 360f) - 180f;
        return from + delta;
    }

    /// <summary>
    /// Waits out the delay, then moves the tween on by the frame's time.
    /// </summary>
    void Update()
    {
        if (mType == null)
        {
            return;
        }
        // This is always scaled frame time. The "ignoretimescale" argument, which makes iTween run
        // on real time, is never read here.
        float delta = Time.deltaTime;
        if (!mIsRunning)
        {
            if (mDelay > 0f)
            {
                mDelay -= delta;
                if (mDelay <= 0f)
                {
                    TweenStart();
                }
            }
            return;
        }
        mRunningTime += delta;
        mPercentage = mTime > 0f ? mRunningTime / mTime : 1f;
        if (mReverse)
        {
            mPercentage = 1f - mPercentage;
        }
        if ((!mReverse && mPercentage < 1f) || (mReverse && mPercentage > 0f))
        {
            Apply(Ease(mPercentage));
            CallBack("onupdate", CurrentValue(Ease(mPercentage)));
        }
        else
        {
            TweenComplete();
        }
    }

    void TweenComplete()
    {
        mIsRunning = false;
        mPercentage = mPercentage > 0.5f ? 1f : 0f;
        if (mType == "shakeposition" || mType == "shakerotation")
        {
            mPercentage = 1f;
        }
        Apply(mPercentage);
        if (mType == "value")
        {
            CallBack("onupdate", CurrentValue(mPercentage));
        }
        if (mLoopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            TweenLoop();
        }
        CallBack("oncomplete", null);
    }

    void TweenLoop()
    {
        mRunningTime = 0f;
        if (mLoopType == LoopType.pingPong)
        {
            mReverse = !mReverse;
        }
        mIsRunning = true;
    }

    /// <summary>
    /// Sets the object to the tween's value at the eased fraction t.
    /// </summary>
    void Apply(float t)
    {
        switch (mType)
        {
            case "move":
                Position = (mPath != null) ? Interp(mPath, t) : Lerp(mFrom, mTo, t);
                break;
            case "scale":
            case "scaleby":
                transform.localScale = Lerp(mFrom, mTo, t);
                break;
            case "rotate":
                Rotation = Lerp(mFrom, mTo, t);
                break;
            case "shakeposition":
                Position = mFrom + Shake(t);
                break;
            case "shakerotation":
                Rotation = mFrom + Shake(t);
                break;
        }
    }

    /// <summary>
    /// A random offset within the amount, shrinking to nothing at the end.
    /// </summary>
    Vector3 Shake(float t)
    {
        if (t >= 1f)
        {
            return Vector3.zero;
        }
        float left = 1f - t;
        return new Vector3(UnityEngine.Random.Range(-mTo.x * left, mTo.x * left),
            UnityEngine.Random.Range(-mTo.y * left, mTo.y * left),
            UnityEngine.Random.Range(-mTo.z * left, mTo.z * left));
    }

    object CurrentValue(float t)
    {
        if (mType != "value")
        {
            return null;
        }
        switch (mValueKind)
        {
            case 3:
                return mFromColor + (mToColor - mFromColor) * t;
            case 2:
                return Lerp(mFrom, mTo, t);
            case 1:
                return (Vector2)Lerp(mFrom, mTo, t);
            default:
                return mFrom.x + (mTo.x - mFrom.x) * t;
        }
    }

    /// <summary>
    /// Unclamped, so eases that overshoot (back, elastic) go past the end value and return.
    /// </summary>
    static Vector3 Lerp(Vector3 from, Vector3 to, float t)
    {
        return from + (to - from) * t;
    }

    /// <summary>
    /// A point on the Catmull-Rom curve through the path (padded with a control point at each end).
    /// </summary>
    static Vector3 Interp(Vector3[] pts, float t)
    {
        int numSections = pts.Length - 3;
        int currPt = Mathf.Min(Mathf.FloorToInt(t * numSections), numSections - 1);
        float u = t * numSections - currPt;
        Vector3 a = pts[currPt];
        Vector3 b = pts[currPt + 1];
        Vector3 c = pts[currPt + 2];
        Vector3 d = pts[currPt + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    /// <summary>
    /// Sends the callback named in the arguments to its target (the tweened object by default).
    /// </summary>
    void CallBack(string callbackType, object value)
    {
        if (!mArgs.Contains(callbackType))
        {
            return;
        }
        GameObject target = mArgs.Contains(callbackType + "target") ? (GameObject)mArgs[callbackType + "target"] : gameObject;
        object param = (value != null) ? value : mArgs[callbackType + "params"];
        string method = (string)mArgs[callbackType];
        if (target == null)
        {
            return;
        }
        if (param != null)
        {
            target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Dispose()
    {
        mIsRunning = false;
        mType = null;
        tweens.Remove(this);
        Destroy(this);
    }

    protected override void OnDestroy()
    {
        tweens.Remove(this);
    }

    /// <summary>
    /// The eased fraction for the linear fraction t.
    /// </summary>
    float Ease(float t)
    {
        switch (mEaseType)
        {
            case EaseType.linear:
                return t;
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return -t * (t - 2f);
            case EaseType.easeInOutQuad:
                return (t < 0.5f) ? 2f * t * t : -2f * t * t + 4f * t - 1f;
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case EaseType.easeInOutCubic:
                return (t < 0.5f) ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
            case EaseType.easeInQuart:
                return t * t * t * t;
            case EaseType.easeOutQuart:
                t -= 1f;
                return 1f - t * t * t * t;
            case EaseType.easeInOutQuart:
                return (t < 0.5f) ? 8f * t * t * t * t : 1f - 8f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
            case EaseType.easeInQuint:
                return t * t * t * t * t;
            case EaseType.easeOutQuint:
                t -= 1f;
                return t * t * t * t * t + 1f;
            case EaseType.easeInOutQuint:
                return (t < 0.5f) ? 16f * t * t * t * t * t : 1f + 16f * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f);
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            case EaseType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo:
                return (t <= 0f) ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo:
                return (t >= 1f) ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return (t < 0.5f) ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
            case EaseType.easeInCirc:
                return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc:
                t -= 1f;
                return Mathf.Sqrt(1f - t * t);
            case EaseType.easeInOutCirc:
                return (t < 0.5f) ? 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t)) : 0.5f * (Mathf.Sqrt(1f - (2f * t - 2f) * (2f * t - 2f)) + 1f);
            case EaseType.easeInBounce:
                return 1f - Bounce(1f - t);
            case EaseType.easeOutBounce:
                return Bounce(t);
            case EaseType.easeInOutBounce:
                return (t < 0.5f) ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
            case EaseType.easeInBack:
                return t * t * (2.70158f * t - 1.70158f);
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * (2.70158f * t + 1.70158f) + 1f;
            case EaseType.easeInOutBack:
            {
                const float s = 1.70158f * 1.525f;
                if (t < 0.5f)
                {
                    return 0.5f * (4f * t * t * ((s + 1f) * 2f * t - s));
                }
                float u = 2f * t - 2f;
                return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
            }
            case EaseType.easeInElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * (2f * Mathf.PI) / 0.3f);
            case EaseType.easeOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f) + 1f;
            case EaseType.easeInOutElastic:
                if (t <= 0f || t >= 1f)
                {
                    return t;
                }
                return (t < 0.5f) ?
                    -0.5f * Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI) / 4.5f) :
                    0.5f * Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * (2f * Mathf.PI) / 4.5f) + 1f;
            case EaseType.spring:
                return t + (1f - t) * Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f);
            case EaseType.punch:
                if (t <= 0f || t >= 1f)
                {
                    return 0f;
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * (2f * Mathf.PI) / 0.3f);
        }
        return t;
    }

    static float Bounce(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
