/*
 * Overrides the base grid trigger so that the component checked for containment is this object's
 * BaseUnit.
 */
using UnityEngine;
using valriren;

public class BUGridsTrigger : GridsTrigger {
	protected override Component GetToBeContainedComponent ()
	{
		return GetComponent<BaseUnit>();
	}
}
