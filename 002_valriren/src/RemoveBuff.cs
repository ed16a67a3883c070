/*
 * Provides two one-shot actions that always end with success: one removes a buff from a unit, the
 * other sends a named Unity message to a list of objects.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;

using valriren;

[Name("Remove Buff")]
[Category("#Siege.Skill")]
public class Action_RemoveBuff : ActionTask
{
    public enum TargetType
    {
        Agent,
        SpecificTarget,
    }

    public BuffIdEnum buffID;
    public TargetType targetType = TargetType.SpecificTarget;
    public BBGameObject target = new BBGameObject();
    
    protected override string info
    {
        get  {
            return string.Format("Remove Buff[{0}] ", buffID.ToString());
        }
    }

    protected override string OnInit(){
        return null;
    }

    protected override void OnExecute()	{
        // A buffID whose value is 0 selects no buff, so the action succeeds without looking up any
        // unit.
        if( buffID == 0)    {
            EndAction(true);
            return;
        }

        valriren.Unit unit = null;
        // SpecificTarget looks up the blackboard object and Agent looks up the agent's own object.
        // A result that is not a Unit becomes null, and then nothing is removed.
        if (targetType == TargetType.SpecificTarget) {
            unit = valriren.UnitManager.GetUnit(target.value) as Unit;
        } else if (targetType == TargetType.Agent && agent!=null) {
            unit = valriren.UnitManager.GetUnit(agent.gameObject) as Unit;
        }

        if (unit != null) {
            valriren.Buff buff = unit.GetBuff(buffID);
            if (buff!=null) {
                buff.RemoveBuff();
            }
        }
        EndAction(true);
    }

}

[Name("Send Message")]
[Category("#Siege.Action")]
public class Action_SendMessage : ActionTask
{
    public enum MessageType
    {
        None,
        ActiveCorruptionDish,
    }

    public MessageType messageType;
    public BBGameObjectList receiver = new BBGameObjectList();

    
    protected override string info
    {
        get  {
            return string.Format("Send [{0}] To [{1}]", messageType.ToString(), receiver.dataName);
        }
    }

    protected override string OnInit(){
        return null;
    }
    /// <summary>
    /// Maps the enum to the method name that SendMessage calls; None maps to an empty string.
    /// </summary>
    protected string message
    {
        get{
            switch(messageType)
            {
            case MessageType.ActiveCorruptionDish:
                return "StartCorruption";
                    
            }

            return string.Empty;
        }
    }

    protected override void OnExecute()	{
        string msg = message;

        // DontRequireReceiver lets objects without a matching method be skipped without an error,
        // and null list entries are skipped explicitly.
        for(int i=0; i< receiver.value.Count; ++i)
        {
            if(receiver.value[i] != null)
            {
                receiver.value[i].SendMessage (msg, SendMessageOptions.DontRequireReceiver);
            }
        }
        EndAction(true);
    }

    
    }
