/*
 * Keeps GameObjects alive across scene loads through a component whose Awake calls Unity's
 * DontDestroyOnLoad.
 */
using UnityEngine;

public class DontDestroyOnLoad:MonoBehaviour{
	void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
	}

} 

public static class ObjectExtend
{
	public static void DontDestroyOnLoad(this GameObject go)
	{
		if(go == null)
		{
			return;
		}

		DontDestroyOnLoad guard = go.GetComponent<DontDestroyOnLoad>();
		// The component is added only when it is missing.
		if(guard == null)
		{
			guard = go.AddComponent<DontDestroyOnLoad>();
		}
	}
}
