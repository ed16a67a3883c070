/*
 * Each update queries detected triggers within this object's GridsTrigger range and flips each
 * one's Renderer on or off, so they blink.
 */
using UnityEngine;
using System.Collections.Generic;
using valriren;


public class GridsTriggerTester : PvpBehaviour
{
    List<GridsTrigger> detected = new List<GridsTrigger>();

    protected override void RealUpdate()
    {
        GridsTrigger.GetDetectedInRange(transform.position, GetComponent<GridsTrigger>().range, detected);
        foreach (GridsTrigger gt in detected)
        {
            gt.GetComponent<Renderer>().enabled = !gt.GetComponent<Renderer>().enabled;
        }
    }
}
