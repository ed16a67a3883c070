using System;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.StateMachines;
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{

	///A statement is a subtitle dialogue to show for an actor
	[Serializable]
	public class Statement {

		public AudioClip audio;
		/// <summary>
		/// Text and meta default to empty, so ToString returns null only if the text constructor
		/// receives null.
		/// </summary>
		public string text = string.Empty;
		public string meta = string.Empty;

		///Create a new empty Statement
		public Statement(){}
		///Create a new Statement
		public Statement(string text){
			this.text = text;
		}

		///Returns this Statement unchanged
		public Statement BlackboardReplace(Blackboard bb){
			return this;
		}
		
		public override string ToString() {
			return text;
		}
	}
}
