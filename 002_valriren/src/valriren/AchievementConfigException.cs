/*
 * Declares a serializable ApplicationException subtype whose constructors only forward an optional
 * message and inner exception to the base.
 */
using System;

namespace valriren
{
	[System.Serializable]
	public class AchievementConfigException : ApplicationException
	{
		public AchievementConfigException()
		{
		}
		
		public AchievementConfigException(string msg) : base(msg)
		{
		}
		
		public AchievementConfigException(string msg, Exception e) : base(msg, e)
		{
		}
	}
}
