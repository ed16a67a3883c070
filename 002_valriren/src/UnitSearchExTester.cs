/*
 * Debug behaviour that each update toggles the renderer of every unit within 5 cells except its
 * own object, making those units blink.
 */
using UnityEngine;

public class UnitSearchExTester : PvpBehaviour
{
	// Update is called once per frame
	protected override void RealUpdate ()
	{
		var inrange = UnitSearchEx.instance.SearchInRange(transform.position, 5);

		foreach (var u in inrange) {
			if (u.gameObject != this.gameObject) {
				u.gameObject.GetComponent<Renderer>().enabled = !u.gameObject.GetComponent<Renderer>().enabled;
			}
		}
	}
}
