/*
 * Condition that succeeds when the resolved unit's Tag equals the chosen camp's name; OnInit
 * computes the camp string once and then lets the base resolve the unit.
 */
using NodeCanvas;
using UnityEngine;
using valriren;


[Name("Check Unit Camp")]
[Category("#Siege.Unit")]
public class CheckUnitCamp: CheckUnitAgent {
    public SiegeCamp camp;
    private string campString;


    protected override string info
    {
        get
        {
            return string.Format("Camp[{0}] = {1}", unit != null ? unit.name : string.Empty, camp.ToString());
        }
    }

    protected override string OnInit()
    {
        campString = camp.ToString();
        return base.OnInit();

    }

    protected override bool OnCheck()
    {
        return unit != null && unit.Tag == campString;
    }
}
