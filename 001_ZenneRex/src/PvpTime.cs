/*
 * Supplies a fixed-step clock for game logic. Each UpdateTime call adds one frame and a constant
 * deltaTime, so elapsed time depends only on how many logical frames have run.
 */
using UnityEngine;

// PvpTime provides a deterministic time for each frame.
// All PVP logic should use PvpTime instead of Time.
public sealed class PvpTime
{
	public PvpTime ()
	{
	}

	/// <summary>
	/// Fixed at type initialization as 1 / PvpEngine.LogicalFrameRate; every delta property returns
	/// it. A rate of 20 gives 0.05.
	/// </summary>
	static float _deltaTime = 1.0f / PvpEngine.LogicalFrameRate;
	static float _timeScale = 1.0f;


	static float _time = 0.0f;
	static int _frameCount = 0;

	public static float deltaTime {
		get {
			return _deltaTime;
		}
	}

	public static float fixedDeltaTime {
		get {
			return _deltaTime;
		}
	}

	public static int frameCount {
		get {
			return _frameCount;
		}
	}

	public static float realtimeSinceStartup {
		get {
            return _time;
		}
	}

	public static float smoothDeltaTime {
		get {
			return _deltaTime;
		}
	}

	public static float time {
		get {
			return _time;
		}
	}

	public static float timeScale {
		get {
			return _timeScale;
		}
		set {
			_timeScale = value;
		}
	}

	public static float timeSinceLevelLoad {
		get {
            return _time;
		}
	}

	public static float unscaledDeltaTime {
		get {
			return _deltaTime;
		}
	}

    /// <summary>
    /// Call once per logical frame. Time is the running sum of steps: after 20 calls at 0.05 it is
    /// about 1.0.
    /// </summary>
    public static void UpdateTime()
    {
        _frameCount += 1;
        _time += _deltaTime;
    }

    /// <summary>
    /// Also records the current Unity frame, so UnityFrame counts Unity frames since the reset.
    /// </summary>
    public static void ResetTime()
    {
        _frameCount = 0;
        _time = 0;
        _startUnityFrame = UnityEngine.Time.frameCount;
    }

    private static int _startUnityFrame = 0;

    public static int UnityFrame 
    {
        get 
        {
            return UnityEngine.Time.frameCount - _startUnityFrame;
        }
    }
}
