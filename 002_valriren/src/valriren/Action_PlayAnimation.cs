/*
 * Plays a named animation on an AnimationComponent agent. By default it waits for that component's
 * completion event for the same name before it succeeds. With m_bWaitCompleted off, it succeeds
 * right after starting the animation.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Actions;
using NodeCanvas.Variables;

namespace valriren{
	/// <summary>
	/// Play Animation
	/// </summary>
	[Name("Play Animation")]
	[Category("#Siege.Action")]
	[AgentType(typeof(AnimationComponent))]
	public class Action_PlayAnimation : ActionTask{
		public string m_strAnimationName;
		public bool m_bWaitCompleted = true;
		
		protected override string info{
			get{ return "Play Animation\n" + m_strAnimationName; }
		}
		
		private AnimationComponent m_animation;
		
		protected override string OnInit(){
			m_animation = agent as AnimationComponent;
			// Subscribed once at init, so completion events keep arriving for as long as the task
			// exists.
			m_animation.AnimationCompleted += animationCompleted;
			return null;
		}
		
		private bool m_bIsComplete;
		
		protected override void OnExecute(){
			// Cleared on each run so that a flag left from an earlier play cannot end this one
			// early.
			m_bIsComplete = false;
			m_animation.PlayAnimation(m_strAnimationName, null);
			if( !m_bWaitCompleted ) EndAction(true);
		}
		
		protected override void OnUpdate(){
			if( m_bIsComplete ) EndAction(true);
		}
		
		private void animationCompleted(string animationName){
			if( m_strAnimationName.CompareTo(animationName) == 0 ) m_bIsComplete = true;
		}
	}
}
