/*
 * Condition task that compares one number of a player, gold or current population, against
 * compareNumber using the chosen operator. OnInit resolves the player once from playerTag. Each
 * OnCheck then reads the chosen value and applies the operator.
 */
using System;
using NodeCanvas;
using UnityEngine;
using valriren;
using Object = System.Object;

[NodeCanvas.Category("#Siege.Condition")]
[NodeCanvas.Name("Check Player Param")]
public class CheckPlayerParam : NodeCanvas.ConditionTask
{
	public enum ParamType
	{
		Gold,
		Capacity,
	}

	public enum Operation
	{
		Less,
		Equal,
		Large,
		LessEqual,
		LargeEqual,
	}

	public ParamType paramType;
	public float compareNumber;
	public valriren.PlayerTag playerTag = PlayerTag.Player;
	public Operation oper = Operation.Equal;
	protected Player player;
	
	protected override string info
	{
		get
		{
			return string.Format("{0} {1} \n{2} than {3}",playerTag.ToString(), paramType.ToString(), oper.ToString(), compareNumber.ToString(".0"));
		}
	}

	/// <summary>
	/// Returns 0 when no player was found or when the param type matches no case.
	/// </summary>
	float playerParam
	{
		get
		{
			if (player == null)
				return 0;
			switch (paramType)
			{
				case ParamType.Capacity:
					return player.currentPopulation;
				case ParamType.Gold:
					return player.gold;
			}
			return 0;
		}
	}

	protected override bool OnCheck()
	{
		if (player == null)
			return false;
		// Large means greater than, and Equal compares floats exactly. For example, gold 150 with
		// Large and compareNumber 100 returns true.
		switch (oper)
		{	
			case Operation.Equal:
				return playerParam == compareNumber;
			case Operation.Large:
				return playerParam > compareNumber;
			case Operation.Less:
				return playerParam < compareNumber;
			case Operation.LessEqual:
				return playerParam <= compareNumber;
			case Operation.LargeEqual:
				return playerParam >= compareNumber;
		}
		return false;
	}

	protected override string OnInit()
	{
		// The player is looked up once by the enum name of playerTag. If the lookup fails, every
		// check returns false.
		player = PlayerManager.GetPlayer(playerTag.ToString());
		return null;
	}
}			
