/*
 * Drives a building's construction or upgrade animation from the building's unit events.
 * SetEventInfo subscribes to the sending building and replays the event that created the effect,
 * and CleanUp unsubscribes. BuildStart plays a one-shot start clip, and when that clip completes
 * the looping processing clip follows. Processing and upgrading loop that clip, and either
 * finished event plays a one-shot finish clip.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// 建筑的建造/升级过程效果
	/// </summary>
	public class BuildingProcessEffect : SpriteAnimationEffect 
	{
		public string buildStartClip = string.Empty ;
		public string buildProcessingClip = string.Empty ;
		public string buildFinishClip = string.Empty ;
		protected Building building ;
		protected UnitEvent currentEvent ;
		// override methods
		public override void SetEventInfo(UnitEventInfo info)
		{
			base.SetEventInfo(info);
			building = info.sender as Building ;
			if( building )
			{
				building.UnitEventCallback += this.OnUnitEvent ;
			}
			OnUnitEvent( info ) ;
		}
		protected override void CleanUp()
		{
			base.CleanUp();
			if( building )
			{
				building.UnitEventCallback -= this.OnUnitEvent ;
			}
			building = null ;
		}
		void PlayClip( string name , tk2dSpriteAnimationClip.WrapMode mode )
		{
			if( null == tkAnimator ) return ;
			tk2dSpriteAnimationClip notPlayingClip = tkAnimator.GetClipByName( name ) ;
			if( notPlayingClip != null )
			{
				// The wrap mode is written onto the clip returned by the lookup, overriding its
				// configured mode before it plays. An unknown clip name plays nothing.
				notPlayingClip.wrapMode = mode ;
				tkAnimator.Play( notPlayingClip ) ;
			}
		}
		void OnUnitEvent( UnitEventInfo eventInfo )
		{
			switch( eventInfo.unitEvent )
			{
				case UnitEvent.BuildStart :
					PlayClip( buildStartClip , tk2dSpriteAnimationClip.WrapMode.Once ) ;
					currentEvent = UnitEvent.BuildStart ;
				break ;
				case UnitEvent.BuildProcessing :
				case UnitEvent.Upgrading :
					PlayClip( buildProcessingClip , tk2dSpriteAnimationClip.WrapMode.Loop ) ;
					currentEvent = UnitEvent.BuildProcessing ;
				break ;
				// UpgradeStart leaves both the playing clip and currentEvent unchanged.
				case UnitEvent.UpgradeStart :
					break ;
				case UnitEvent.BuildFinished :
				case UnitEvent.UpgradeFinished :
					PlayClip( buildFinishClip , tk2dSpriteAnimationClip.WrapMode.Once ) ;
					currentEvent = UnitEvent.BuildFinished ;
				break ;
			}
		}
		// override methods
		protected override void OnAnimationCompleted(tk2dSpriteAnimator a, tk2dSpriteAnimationClip c)
		{
			if( currentEvent == UnitEvent.BuildStart )
			{
				PlayClip( buildProcessingClip , tk2dSpriteAnimationClip.WrapMode.Loop ) ;
				currentEvent = UnitEvent.BuildProcessing ;
			}
			else
			{
				// Only completions of the processing or finish clips reach the base completion
				// handling; the start clip instead chains into the loop.
				base.OnAnimationCompleted(a, c);
			}
		}
	}
}
