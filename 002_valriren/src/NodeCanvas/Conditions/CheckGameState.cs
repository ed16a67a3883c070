/*
 * Holds two conditions on the global GameMgr.gameState. One matches a single chosen state; the
 * other succeeds when the current state is anywhere in a list.
 */
using System;
using System.Collections.Generic;
using NodeCanvas;
using UnityEngine;
using valriren;

namespace NodeCanvas.Conditions
{
	[Name("Check Game State")]
	[Category("#Siege.Condition")]
	public class CheckGameState : ConditionTask
	{
		public GameState gameState;
		
		override protected bool OnCheck ()
		{
			return GameMgr.gameState == gameState;
		}
		
		override protected string info {
			get {
				return "gameState == <color=#00ff00ff><i>"+gameState+"</i></color>";
			}
		}

	}
	
	[Name("Check Game States")]
	[Category("#Siege.Condition")]
	public class CheckGameStates : ConditionTask
	{
		public List<GameState>states;
		
		override protected bool OnCheck ()
		{
			// Logs the lookup only while in the Dialog state; other states stay silent.
			if (GameMgr.gameState == GameState.Dialog) {
			UniLog.Log("CheckGameStates: "+ GameMgr.gameState + ", " + states.Contains(GameMgr.gameState));
			}
			return states.Contains(GameMgr.gameState);
		}
		
		override protected string info {
			get {
				var s = "gameState == ";
				foreach(var state in states) {
					s += "<color=#00ff00ff><i>"+state+"</i></color> | ";
				}
				// Removes the trailing three-character " | " separator, so "A | B | " becomes "A |
				// B". With an empty list it removes "== " instead and leaves "gameState ".
				return s.Remove(s.Length-3,3);
			}
		}

	}
}
