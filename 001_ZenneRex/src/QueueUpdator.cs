/*
 * Spreads registered callbacks over several frames. QueueUpdator keeps one ActionGroup per
 * ActionGroupID, creates it on first request, and on each RealUpdate calls UpdateQueue on every
 * group in creation order. Each group runs at most its per-frame budget of actions in round-robin
 * order, resuming where the previous frame stopped. UGUnityPlugins reads the app version once per
 * platform, caches it, and reports used memory on iOS.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public class ActionGroup
{
	public ActionGroupID groupID;

	/// <summary>
	/// Index of the next action to run. It persists across frames so the rotation continues, and it
	/// is reset to 0 whenever it falls outside the list.
	/// </summary>
	protected int currentIndex;

	private List<System.Action> actionMethods = new List<System.Action>();
	public int updateNumberPerFrame = 25;

	public ActionGroup(ActionGroupID groupID)
	{
		this.groupID = groupID;
		// The budget comes from the group id. SetUpdateNumberPerFrame can override it later.
		updateNumberPerFrame = GetDefaultUpdateNumberPerFrame(groupID);
	}

	public int methodsCount
	{
		get{return actionMethods.Count;}
	}

	protected int GetDefaultUpdateNumberPerFrame(ActionGroupID id)
	{
		switch(id)
		{
			case ActionGroupID.Default:
				return 25;
			case ActionGroupID.MoveFSM:
				return 10;
			case ActionGroupID.UnitAI:
				return 10;
			case ActionGroupID.TowerAI:
				return 2;
			case ActionGroupID.GridsTrigger:
				return 20;
			default:
				return 25;
		}
	}

	public void AddMethod(System.Action method)
	{
		actionMethods.Add(method);
	}

	public void RemoveMethod(System.Action method)
	{
		int index = actionMethods.IndexOf(method);
		// Removing an entry before currentIndex shifts later entries down by one, so the index is
		// decremented to keep the same action next. For example, with A,B,C,D and index 2 (C
		// next), removing A leaves B,C,D and index 1, still pointing at C.
		if(index >= 0 && index < currentIndex)
		{
			currentIndex--;
		}
		actionMethods.Remove(method);
	}

	public void UpdateQueue()
	{
		int count = methodsCount;
		// The count caps the budget so no action runs twice in one frame. With 30 actions and a
		// budget of 25, one frame runs indices 0–24, and the next runs 25–29 and then wraps to
		// 0–19.
		int size = Mathf.Min(count, updateNumberPerFrame);
		for(int i = 0; i < size; i ++)
		{	
			// The index is checked against the live count on every iteration, so it wraps to 0
			// after the last action.
			if (currentIndex < 0 || currentIndex >= methodsCount)
			{
				currentIndex = 0;
			}
			actionMethods[currentIndex]();
			currentIndex ++;
			
		}
	}
}

public class QueueUpdator : LevelSingleton<QueueUpdator>
{
	private List<ActionGroup> actionGroup = new List<ActionGroup>();



	/// <summary>
	/// This is a linear search that creates and stores a missing group, so it never returns null.
	/// Even RemoveMethod on an unused id creates an empty group.
	/// </summary>
	public ActionGroup GetGroup(ActionGroupID id)
	{
		for(int i = 0; i < actionGroup.Count; i ++)
		{
			ActionGroup group = actionGroup[i];
			if(group.groupID == id)
			{
				return group;
			}
		}

		ActionGroup newGroup = new ActionGroup(id);
		actionGroup.Add(newGroup);
		return newGroup;
	}

	public void SetUpdateNumberPerFrame(ActionGroupID groupID, int number)
	{
		GetGroup(groupID).updateNumberPerFrame = number;
	}

	public void AddMethod(System.Action method, ActionGroupID groupID = ActionGroupID.Default)
	{
		GetGroup(groupID).AddMethod(method);
	}

	public void RemoveMethod(System.Action method, ActionGroupID groupID = ActionGroupID.Default)
	{
		GetGroup(groupID).RemoveMethod(method);
	}

	protected override void RealUpdate()
	{
		UpdateActionGroup();
	}

	protected void UpdateActionGroup()
	{
		for(int i = 0; i < actionGroup.Count; i ++)
		{
			ActionGroup group = actionGroup[i];
			group.UpdateQueue();
		}
	}
	
}


public static class UGUnityPlugins{

	[DllImport("dllname")]
	static extern string GetVersion();

	[DllImport("__Internal")]
	static extern double UsedMemory ();

	static string shortVersion;
	static string version;
	static string strVersion = null;

	/// <summary>
	/// The first result is cached in strVersion. iOS asks the native GetVersion, Android calls a
	/// Java static getVersion with the current activity, and other platforms use a fixed string.
	/// </summary>
	static string GetAppVersion()
	{
		if (strVersion != null)
			return strVersion;
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			strVersion = GetVersion();
			return strVersion;
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			AndroidJavaClass player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject acitvity = player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass spilit = new AndroidJavaClass("com.android.gametools.StaticFun");
			strVersion = spilit.CallStatic<string>("getVersion", acitvity);
			return strVersion;
		}
		strVersion = "0.7.1/0.7.1.0.0";
		return strVersion;
	}

	//返回游戏短版本号
	public static string GameShortVersion()
	{
		if (shortVersion != null)
			return shortVersion;
		// Example: the fallback "0.7.1/0.7.1.0.0" gives "0.7.1.0.0" from GameVersion and "0.7.1"
		// here. With fewer than three parts, the full string is returned and not cached.
		string full = GameVersion();
		string[] tmp = full.Split(".".ToCharArray());
		if (tmp.Length < 3)
			return full;
		shortVersion = tmp[0]+"."+tmp[1]+"."+tmp[2];
		return shortVersion;
	}

	//返回游戏版本号
	public static string GameVersion()
	{
		if (version != null)
			return version;
		// Only a string with exactly one '/' yields the text after it. Otherwise the result is
		// empty and not cached.
		string[] tmp = GetAppVersion().Split("/".ToCharArray());
		if(tmp.Length == 2)
		{
			version = tmp[1];
			return version;
		}
		return string.Empty;
	}

	public static double GetUsedMemory()
	{
		// Platforms other than iOS report 0.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
			return UsedMemory();
		return 0;
	}


}
