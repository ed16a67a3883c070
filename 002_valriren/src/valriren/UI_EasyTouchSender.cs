/*
 * Captures the local player's touches and forwards them to PlayerManager.OnTouch as NetEasyTouch
 * values. Start subscribes five handlers to the static EasyTouch touch and swipe events, and
 * OnDestroy removes them. Each handler tags the screen position with its event type, and Send
 * fills in the player id, map position and camera ray.
 */
using UnityEngine;

namespace valriren
{
public class UI_EasyTouchSender : MonoBehaviour
{
	/// <summary>
	/// Blocks repeated TouchDown sends until a TouchUp or SwipeEnd clears it, so one press is sent
	/// once.
	/// </summary>
	private bool mDown = false;

	void Start ()
	{
		InitTouch ();
	}

	void OnDestroy ()
    {
		TerminateTouch ();
	}

	void TerminateTouch ()
	{
		// Unsubscribe to the event
		EasyTouch.On_TouchDown -= new EasyTouch.TouchDownHandler (HandleOn_TouchDown);
        EasyTouch.On_TouchUp   -= new EasyTouch.TouchUpHandler (HandleOn_TouchUp);
        EasyTouch.On_SwipeStart-= new EasyTouch.SwipeStartHandler(HandleOn_SwipeStart);
        EasyTouch.On_Swipe     -= new EasyTouch.SwipeHandler(HandleOn_Swipe);
        EasyTouch.On_SwipeEnd  -= new EasyTouch.SwipeEndHandler(HandleOn_SwipeEnd);
	}

	void InitTouch ()
	{
		// Subscribe to the desired event
		EasyTouch.On_TouchDown += new EasyTouch.TouchDownHandler (HandleOn_TouchDown);
        EasyTouch.On_TouchUp   += new EasyTouch.TouchUpHandler (HandleOn_TouchUp);
        EasyTouch.On_SwipeStart+= new EasyTouch.SwipeStartHandler(HandleOn_SwipeStart);
        EasyTouch.On_Swipe     += new EasyTouch.SwipeHandler(HandleOn_Swipe);
        EasyTouch.On_SwipeEnd  += new EasyTouch.SwipeEndHandler(HandleOn_SwipeEnd);
	}

	void HandleOn_SwipeStart(Gesture gesture)
	{
		Send(gesture.position, EasyTouch.EventName.On_SwipeStart);
	}

	void HandleOn_Swipe(Gesture gesture)
	{
		Send(gesture.position, EasyTouch.EventName.On_Swipe);
	}

	void HandleOn_SwipeEnd(Gesture gesture)
	{
		mDown = false;
		Send(gesture.position, EasyTouch.EventName.On_SwipeEnd);
	}

	void HandleOn_TouchUp(Gesture gesture)
	{
        mDown = false;
        Send(gesture.position, EasyTouch.EventName.On_TouchUp);
	}

	void HandleOn_TouchDown(Gesture gesture)
	{
		if (mDown)
			return;

		mDown = true;
		Send(gesture.position, EasyTouch.EventName.On_TouchDown);
	}

	/// <summary>
	/// Needs PlayerManager.localPlayer and Camera.main to be set; the Vector2 screen position
	/// becomes a Vector3 with z of 0 for ScreenPointToRay.
	/// </summary>
	void Send(Vector2 position, EasyTouch.EventName type)
	{
		//输入时的世界坐标
        NetEasyTouch touch;
		touch.playerId = PlayerManager.localPlayer.id;
		touch.eventType = (int)type;
		touch.position = Util2D.touchPositionOnMapX (position);
		Ray ray = Camera.main.ScreenPointToRay(position);
		touch.origin = ray.origin;
		touch.direction = ray.direction;

		Send (touch);
	}

	void Send(NetEasyTouch touch){

		UniLog.Log (touch.ToString ());

		PlayerManager.OnTouch (touch);

	}
}
}
