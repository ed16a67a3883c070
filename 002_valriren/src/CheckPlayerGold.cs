/*
 * Compares a player's gold with a fixed number. The player is looked up once in OnInit by the name
 * of its tag. OnCheck then applies the chosen operation, and fails when no player was found.
 */
using UnityEngine;
using NodeCanvas;

[Name("Check Player Gold")]
[Category("#Siege.Condition")]
public class CheckPlayerGold : ConditionTask {

	public valriren.PlayerTag playerTag = valriren.PlayerTag.Player;
	public float compareNumber;
	public Operation oper = Operation.Equal;
	protected valriren.Player player;
	
	public enum Operation
	{
		Less,
		Equal,
		Large
	};
	
	override protected string info
	{
		get
		{
			// The ".0" format shows one decimal place, so a compareNumber of 50 displays as 50.0.
			return string.Format("{0} Gold \n{1} than {2}", playerTag.ToString(), oper.ToString(), compareNumber.ToString(".0"));
		}
	}
	
	override protected bool OnCheck()
	{
        if (player == null) {
        	return false;
        }
        switch (oper) {
        case Operation.Equal:
            return player.gold == compareNumber;
        case Operation.Large:
            return player.gold > compareNumber;
        case Operation.Less:
            return player.gold < compareNumber;
        default:
        // Returned for any enum value outside the three declared ones.
        break;
        }
        return false;
        
	}
	
	override protected string OnInit()
	{
		player = valriren.PlayerManager.GetPlayer(playerTag.ToString());
		return null;
	}
	
}
