/*
 * Collects every active BehaviourTreeOwner, ExecuteFunction and GetProperty in the scene into
 * public arrays, once at Start.
 */
using UnityEngine;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Actions;

public class BehaviorTreeStatics : MonoBehaviour {
	public BehaviourTreeOwner[] bts;
    public ExecuteFunction[] excutefunctionNodes;
    public GetProperty[] propertyNodes;

	void Start () {
		// Objects created or activated after Start are not in these arrays.
		bts = UnityEngine.Object.FindObjectsOfType(typeof(BehaviourTreeOwner)) as BehaviourTreeOwner[];
        excutefunctionNodes = UnityEngine.Object.FindObjectsOfType(typeof(ExecuteFunction)) as ExecuteFunction[];
        propertyNodes = UnityEngine.Object.FindObjectsOfType(typeof(GetProperty)) as GetProperty[];
    }
}
