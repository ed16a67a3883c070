/*
 * Abstract base for subsystems driven by SubSysMgr. Enter records the start time and parameters,
 * GameUpdate tracks the time since the previous update, and the other virtual hooks do nothing or
 * only log, for subclasses to override.
 */
using UnityEngine;

namespace valriren
{
	public abstract class SubSys
	{
		public readonly SubSysType m_subSysType;
		protected float m_enterTime;
		protected float m_updateTime;
		protected float m_deltaTime;

		protected ISubSysMgr m_subSysMgr;

		protected SubSysPara m_subSysPara;
		public SubSys(SubSysType subSysType, ISubSysMgr callBack)
		{
			m_subSysType = subSysType;
			m_subSysMgr = callBack;
		}

		public SubSysPara CurSysPara
		{
			get
			{
				return m_subSysPara;
			}
		}

		public virtual void Enter(float time, SubSysPara para)
		{
			UniLog.Log("Enter SubSys : " + m_subSysType.ToString());
			// The enter time also seeds m_updateTime, so the first GameUpdate measures its delta
			// from the moment of entry.
			m_updateTime = m_enterTime = time;
			m_deltaTime = 0;
			m_subSysPara = para;

		}

		public virtual void GameUpdate(float time)
		{
			// For example, Enter at 10.0 followed by GameUpdate(10.5) gives m_deltaTime 0.5; an
			// override that skips this base call leaves the delta unchanged.
			m_deltaTime = time - m_updateTime;
			m_updateTime = time;
		}

		public virtual void FixedUpdate()
		{
		}

		public virtual void OnGUI()
		{ }

		public virtual void OnDestroy()
		{ }

		public virtual void OnApplicationPause(bool isFocus)
		{ }

		public virtual void OnApplicationQuit()
		{ }

		public virtual void Exit()
		{
			UniLog.Log("Exit SubSys : " + m_subSysType.ToString());
		}
	}
}
