/*
 * Base for update steps with no-op hooks; the default WaitFlow returns true, which ends a step on
 * its first poll.
 */
using UnityEngine;

namespace valriren
{
	/// <summary>
	/// Game flow.
	/// </summary>
	public abstract class  GameFlow
	{
		public GameFlow ()
		{
		}
	
		public virtual void EnterFlow()
		{
			
		}
		
		public virtual bool WaitFlow()
		{
			return true;
		}
		
		public virtual void EndFlow()
		{
			
		}
		
		public virtual void OnGUI()
		{
			
		}
		
		public virtual void OnDestroy()
		{
			
		}
	}
}
