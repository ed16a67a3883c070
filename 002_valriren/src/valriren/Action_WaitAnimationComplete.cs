/*
 * Holds the task until the agent's current play-once sprite clip finishes. It succeeds at once if
 * there is no animator, nothing is playing, there is no clip, or the clip loops. Otherwise it
 * remembers the clip and subscribes to AnimationCompleted. It ends when that event fires, or when
 * an update finds playback stopped or a different clip playing.
 */
using UnityEngine;
using NodeCanvas;

namespace valriren
{
	[Category("#Siege.Action")]
	[Name("WaitAnimationComplete")]
	public class Action_WaitAnimationComplete : UnitActionTask
	{
		protected tk2dSpriteAnimationClip clip;
		protected override string info
		{
			get
			{
				return "WaitAnimationComplete";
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
				if(!agentUnit.spriteAnimator.Playing 
				   || agentUnit.spriteAnimator.CurrentClip == null 
				   || agentUnit.spriteAnimator.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Once)
				{
					EndAction(true);
					return;
				}

				// Stored so OnUpdate can tell when another clip has replaced the one being waited
				// on.
				clip = agentUnit.spriteAnimator.CurrentClip;
				agentUnit.spriteAnimator.AnimationCompleted += OnAnimationCompleted;
			}
			else
			{
				EndAction(true);
			}
		}

		protected override void OnUpdate()
		{
			base.OnUpdate();
			if(!agentUnit.spriteAnimator.Playing 
			   || agentUnit.spriteAnimator.CurrentClip == null 
			   || agentUnit.spriteAnimator.CurrentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Once
			   || agentUnit.spriteAnimator.CurrentClip != clip)
			{
				// Unsubscribing on this path as well keeps a later completion from ending a later
				// run of this task.
				agentUnit.spriteAnimator.AnimationCompleted -= OnAnimationCompleted;
				EndAction(true);
			}
		}

		protected void OnAnimationCompleted(tk2dSpriteAnimator ani, tk2dSpriteAnimationClip clip)
		{
			agentUnit.spriteAnimator.AnimationCompleted -= OnAnimationCompleted;
			EndAction(true);
		}

		protected override void OnStop()
		{
			clip = null;
			base.OnStop();
		}
	}
}
