/*
 * Commander action with no members of its own; it uses CommanderActionTask's defaults.
 */
using NodeCanvas;
using NodeCanvas.Variables;
using valriren;
using UnityEngine;

namespace valriren
{
    [Name("Upgrade")]
    [Category("#Siege.Commander")]
    public class Action_Commander_Upgrade : CommanderActionTask
    {

    }
}// namespace valriren 
