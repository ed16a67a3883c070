/*
 * Base class for single-instance MonoBehaviours. Awake publishes the newest instance, and
 * OnDestroy clears Instance only if it still refers to this object.
 */
using UnityEngine ;

namespace valriren
{
public abstract class UI_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	protected static T mInstance ;

	public static T Instance
	{
		get
		{
			return mInstance ;
		}

		set
		{
			mInstance = value ;
		}
	}

	private void Awake()
	{
		Instance = this as T ;
		OnAwake() ;
	}

	private void Start()
	{
		OnStart() ;
	}

	private void OnDestroy()
	{
		Terminate() ;
		if( mInstance == this as T )
		{
			Instance = null ;
		}
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void Terminate()
	{
	}
}
}
