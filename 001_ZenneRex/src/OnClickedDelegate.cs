using UnityEngine;

/// <summary>
/// The callback of UIButtonExt, given the button's game object.
/// </summary>
public delegate void OnClickedDelegate(GameObject go);
