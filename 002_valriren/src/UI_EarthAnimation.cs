/*
 * Plays an iTween fly-in that moves m_Cam from m_from back to where it started, once on Start and
 * again after each level load; the mTweening flag drops any call made while a tween is still
 * running. On completion, OnEarthFlyAnimationEnd puts this object back at the position cached in
 * Awake, clears the flag and raises the static OnEarthFlyEndCallback.
 */
using UnityEngine;
using System;
using tk2dRuntime.TileMap;
using valriren;

public class UI_EarthAnimation : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty lambda, so it can be invoked without a null check.
    /// </summary>
    public static Action OnEarthFlyEndCallback = () => { };
	
    private Transform mCacheTrans;

    private Vector3 mCacheOriPosition;

    public GameObject m_Cam;

	public iTween.EaseType m_earthEaseType=iTween.EaseType.linear;

	public float m_earthMoveTime=1;

	public Vector3 m_from;

	bool mTweening=false;

    // Use this for initialization
    void Awake()
    {
        mCacheTrans = transform;
        mCacheOriPosition = mCacheTrans.position;		
		
		if (!m_Cam)
        {
            m_Cam = gameObject;
        }
    }

    void Start()
    {
        EarthFlyAnimation();
    }
	
    void Update()
    {        
    }

    void OnLevelWasLoaded()
    {
        EarthFlyAnimation();
    }

    private void EarthFlyAnimation()
    {
		if(mTweening)
		{
			return;
		}
		
		mTweening=true;

        iTween.MoveFrom(m_Cam, UI_iTween.HashX(
            "position", m_from,
            "time", m_earthMoveTime,
			"easetype",m_earthEaseType,
			"oncompletetarget", gameObject,
			"oncomplete", "OnEarthFlyAnimationEnd"));

    }
	
	void OnEarthFlyAnimationEnd()
    {
		mCacheTrans.position=mCacheOriPosition;
		mTweening=false;
		OnEarthFlyEndCallback();
    }
}
