/*
 * Waits until the agent's current sprite clip fires an animation event, or until that clip is no
 * longer playing. Execute records the clip and subscribes to AnimationEventTriggered; OnUpdate
 * ends the task when the clip changes; OnStop clears the clip and unsubscribes.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Name("WaitAnimationEvent")]
	[Category("#Siege.Action")]
	public class Action_WaitAnimationEvent : UnitActionTask
	{
		protected tk2dSpriteAnimationClip clip;
		protected override string info
		{
			get
			{
				return "Wait Animation Event";
			}
		}
		protected override string OnInit()
		{
			return base.OnInit();
		}
		protected override void OnExecute()
		{
			if(agentUnit && agentUnit.spriteAnimator)
			{
				clip = agentUnit.spriteAnimator.CurrentClip;
				agentUnit.spriteAnimator.AnimationEventTriggered += OnAnimationEventTriggered;
			}
		}
	
		protected override void OnUpdate()
		{
			base.OnUpdate();
			// This check also ends the task on its first update when OnExecute found no animator
			// and subscribed nothing. A clip that was null at execute ends it the same way.
			if(!agentUnit || !agentUnit.spriteAnimator
			   || agentUnit.spriteAnimator.CurrentClip == null 
			   || agentUnit.spriteAnimator.CurrentClip != clip)
			{
				EndAction(true);
			}
		}
		
		protected void OnAnimationEventTriggered(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip, int i)
		{
			EndAction(true);
		}
		
		protected override void OnStop()
		{
			clip = null;
			if(agentUnit && agentUnit.spriteAnimator)
				agentUnit.spriteAnimator.AnimationEventTriggered -= OnAnimationEventTriggered;
			base.OnStop();
		}

	}
}
