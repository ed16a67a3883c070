/*
 * Slides the object into the position it was placed at. Start records that local position, shifts
 * the object away by begin, and MoveTo tweens it back with iTween; MoveBack tweens it out by begin
 * again. Both moves share the isrun flag, so a call made while a tween runs is dropped until
 * iTween sends the matching completion message, which clears the flag and runs the stored
 * callback. Re-enabling the object replays MoveTo, but only after Start has run.
 */
using UnityEngine;

public class MoveToHere : MonoBehaviour {
	public const float timeB = 0.6f;
	public const float delayB = 0.3f;
	Vector3 distance;

    public Vector3 begin;
    public float time;
    public float delay;
    float _time;
    float _delay;
	bool isrun = false;
	bool isStart = false;
	
	private iTween ui_itween;

    public delegate void Complete();

    private Complete MoveBackComplete;
    private Complete MoveToComplete;

    public void RegisterMoveToDelegate(Complete _delegate)
    {
        MoveToComplete += _delegate;
    }

    public void UnregisterMoveToDelegate(Complete _delegate)
    {
        MoveToComplete -= _delegate;
    }

	void Start() {
		distance = transform.localPosition;
		transform.localPosition += begin;
		isStart = true;

        _time = time;
        _delay = delay;
        // Non-positive inspector values fall back to the class defaults: a time of 0 gives a 0.6 s
        // tween, and a delay of -1 gives 0.3 s.
        if (time <= 0)
        {
            _time = timeB;
        }
        if (delay <= 0)
        {
            _delay = delayB;
        }
       
		init();
	}
	
	void Update()
	{
		if(ui_itween == null)
		{
			ui_itween = GetComponent<iTween>();
		}
		else
		{
			// Once the iTween component is found, its NeedSync flag is cleared every frame; while
			// none is attached, the lookup repeats.
			ui_itween.NeedSync = false;
		}
	}
	
	void init()
	{
		if(!isStart)
			return;
		
		MoveTo();
	}
	
	public void MoveBack(Complete complete = null)
	{	
		if (isrun)
			return;
		isrun = true;
        MoveBackComplete = complete;
        
		// The target is begin added to the current position, not to the position recorded in
		// Start.
		iTween.MoveTo(gameObject, iTween.Hash("position", transform.localPosition + begin, "time",
            _time, "islocal", true, "delay", _delay, "oncomplete", "OnMoveBackComplete"));
        if (GetComponent<AudioSource>() != null) 
        {
            GetComponent<AudioSource>().PlayDelayed(0.8f);
        }
	}
	
    void OnMoveBackComplete()
    {
        isrun = false;
        if (MoveBackComplete != null)
        {
            MoveBackComplete();
        }
    }

	public void MoveTo()
	{
		if (isrun)
			return;
		isrun = true;
        
		iTween.MoveTo(gameObject, iTween.Hash("position", distance, "time", _time,
            "islocal", true, "delay", _delay, "oncomplete", "OnMoveToComplete"));
        if (GetComponent<AudioSource>() != null)
        {
            GetComponent<AudioSource>().PlayDelayed(0.8f);
        }
	}

	void OnMoveToComplete()
	{
		isrun = false;
        if (MoveToComplete != null)
        {
            MoveToComplete();
        }
	}

	void OnEnable() {
		init();
	}
}
