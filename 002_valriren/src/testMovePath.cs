using UnityEngine;

public class testMovePath : MonoBehaviour {
    public GameObject target;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Schedules findPath every frame; findPath cancels all pending calls, so only one path
        // request fires.
        Invoke("findPath", 1.0f);
	}

    void findPath()
    {
        gameObject.GetComponent<valriren.MovePath>().MoveTo(target.transform.position);
        CancelInvoke("findPath");
    }
}
