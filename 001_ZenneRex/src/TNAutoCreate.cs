using UnityEngine;
using System.Collections;


public class TNAutoCreate : MonoBehaviour
{
    public UnityEngine.GameObject prefab;
    public bool persistent = false;

    /// <summary>
    /// The placeholder destroys itself after one Create, so each placeholder spawns the prefab only
    /// once.
    /// </summary>
    IEnumerator Start()
    {
        // Wait until we have joined a channel
        while (TNManager.isJoiningChannel) yield return null;

        // Instantiate the content
        TNManager.Create(prefab, transform.position, transform.rotation, persistent);

        // Destroy this game object
        Destroy(gameObject);
    }
}
