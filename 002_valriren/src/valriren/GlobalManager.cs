/*
 * Provides a scene-persistent singleton that creates the global config, user profile, identity,
 * preference and achievement objects on first access. It also broadcasts game-wide events to
 * statically registered handlers. GlobalConfig is read from a JSON resource and checked through
 * Validate. Application pause, resume and quit, the login result and the GameStart call each raise
 * an event, and data is saved before the pause event goes out.
 */
using UnityEngine;

using ZenneRex.DataManager;	// Namespace of DataManager

namespace valriren
{
public class GlobalConfig : IDataValidate
{
	public GlobalConfig()
	{
		GameId = null;
		GameVersion = null;
		LoginEndpoint = null;
		AnalyticsEventLevel = ZenneRex.DataAnalytics.EventModel.AnalyticsEventLevel.None;
		AnalyticsDataMaxSendInterval = 0;
		AnalyticsDataMinSendInterval = 0;
		AnalyticsServiceLingerTime = 0;
	}

	public string GameId { get; private set; }

	public string GameVersion { get; private set; }

	public string LoginEndpoint { get; private set; }
	
	public ZenneRex.DataAnalytics.EventModel.AnalyticsEventLevel AnalyticsEventLevel { get; private set; }
	
	public int AnalyticsDataMaxSendInterval { get; private set; }
	
	public int AnalyticsDataMinSendInterval { get; private set; }
	
	public int AnalyticsServiceLingerTime { get; private set; }
	
	/// <summary>
	/// Passes only with a non-empty login endpoint and an event level whose numeric value lies from
	/// None to Important. The other fields are not checked.
	/// </summary>
	public bool Validate()
	{
		if (string.IsNullOrEmpty(LoginEndpoint)) {
			return false;
		}
		int l = (int)AnalyticsEventLevel;
		if (l < (int)ZenneRex.DataAnalytics.EventModel.AnalyticsEventLevel.None || l > (int)ZenneRex.DataAnalytics.EventModel.AnalyticsEventLevel.Important) {
			return false;
		}
		return true;
	}
}

public class GlobalManager : MonoBehaviour
{
	private readonly string _GLOBAL_CONFIG_FILE_NAME = "Config/GlobalConfig";

	// Operations
	static GlobalManager __Instance = null;
	/// <summary>
	/// Starts as an empty delegate, so raising an event needs no null check even with no handlers
	/// registered.
	/// </summary>
	static GlobalEventHandler __OnHandleEvent = delegate (GlobalEventType ev) {};

	GlobalConfig _config = null;
	UserProfile _userProfile;
	UserPreference _userPreference;
	UserIdentity _userIdentity;
	AchievementManager _achievementManager;

	/// <summary>
	/// Finds an existing GlobalManager in the scene or creates a new object carrying one, then
	/// caches the result.
	/// </summary>
	public static GlobalManager Instance
	{
		get
		{
			if(__Instance == null)
			{
				__Instance = FindObjectOfType(typeof(GlobalManager)) as GlobalManager;
				
				if(__Instance == null)
				{
					GameObject container = new GameObject("Global Manager");
					__Instance = container.AddComponent<GlobalManager>();
				}
			}
			
			return __Instance;
		}
	}

	/// <summary>
	/// Register a event handler to receive the notification about game global event. 
	/// </summary>
	public static void RegisterEventHandler(GlobalEventHandler h)
	{
		__OnHandleEvent += h;
	}

	public static void UnregisterEventHandler(GlobalEventHandler h)
	{
		__OnHandleEvent -= h;
	}

	public GlobalConfig Config
	{
		get{ 
			if (_config == null) {
				// Read on first access; if the reader returns null, the next access reads again.
				_config = ZenneRex.DataManager.ResourceDataReader.ReadJson<GlobalConfig>(_GLOBAL_CONFIG_FILE_NAME, System.Text.Encoding.UTF8);
			}
			return _config;
		}
	}

	public UserProfile UserProfile
	{
		get{
			if (_userProfile == null) {
				_userProfile = new UserProfile();
				_userProfile.Init();
			}
			return _userProfile;
		}
	}

	public UserIdentity UserIdentity
	{
		get{
			if (_userIdentity == null) {
				_userIdentity = new UserIdentity();
			}
			return _userIdentity;
		}
	}

	public UserPreference UserPreference
	{
		get{
			if (_userPreference == null) {
				_userPreference = new UserPreference();
				_userPreference.Init();
			}
			return _userPreference;
		}
	}

	/// <summary>
	/// Forwards to LevelManager's own singleton instead of caching it here.
	/// </summary>
	public LevelManager LevelManager
	{
		get{
			return LevelManager.Instance;
		}
	}

	public AchievementManager AchievementManager
	{
		get{
			if (_achievementManager == null) {
				_achievementManager = new AchievementManager();
				_achievementManager.Init();
			}
			return _achievementManager;
		}
	}

	/// <summary>
	/// Should be invoked when user login result is confirmed. e.g. when the login callback function is invoked.
	/// </summary>
	public void SetUserLoginResult(bool success)
	{
		// A failed login raises no event.
		if (success) {
			__OnHandleEvent(GlobalEventType.UserLogin);
		}
	}

	public void GameStart()
	{
		__OnHandleEvent(GlobalEventType.GameStart);
	}

	/// <summary>
	/// A later instance destroys its own GameObject so only the first one remains. The first marks
	/// itself persistent across scene loads and becomes __Instance.
	/// </summary>
	void Awake()
	{
		if(__Instance != null && __Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			ObjectExtend.DontDestroyOnLoad(gameObject);
			
			__Instance = this;
		}
	}

	void Start()
	{

	}

	void OnApplicationPause(bool pause)
	{
		if (pause) {
			// Save all datas;
			DataManager.Save();

			__OnHandleEvent(GlobalEventType.GamePause);
		}
		else {
			__OnHandleEvent(GlobalEventType.GameResume);
		}
	}

	void OnApplicationQuit()
	{
		__OnHandleEvent(GlobalEventType.GameEnd);
	}
}
}
