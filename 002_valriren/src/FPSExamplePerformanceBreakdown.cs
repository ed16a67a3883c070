using UnityEngine;
using System.Collections;

public class FPSExamplePerformanceBreakdown : MonoBehaviour {
	
	// change this number to increase or decrease the number of cubes created.
	private int animateCount = 6000;
	
	// Use this for initialization
	void Awake () {
		StartCoroutine(showGraph(4f));
	}

	void Start(){
		// we take the cube root of the animate count to get the number of cubes along each side of the end shape.
		int count = 0;
		// The count is rounded to the nearest whole number: 6000 gives about 18.17, so 18 per side
		// and 5832 cubes.
		int c = System.Convert.ToInt32(Mathf.Pow((animateCount * 1.0f), 0.33333334f));
		for(int g = 0; g < c; g++){
			for(int j = 0; j < c; j++){
				for(int k = 0; k < c; k++){
					GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
					// Colliders are removed so only rendering cost is measured.
					Destroy(go.GetComponent(typeof(BoxCollider)));
					var pos = new Vector3( (g * 3), (j * 3), (k * 3));
					go.transform.position = pos;
					go.name = "cube"+count;
					count++;
				}
			}
		}
	}
	
	private IEnumerator showGraph(float delayTime){
		// The graph opens after 4 seconds; it needs an FPSGraphC on the same GameObject or this
		// line throws.
		yield return new WaitForSeconds(delayTime);
		FPSGraphC fpsGraph = gameObject.GetComponent(typeof(FPSGraphC)) as FPSGraphC;
		fpsGraph.showPerformance();
	}
}
