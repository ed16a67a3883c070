/*
 * Base class of timed status effects on a unit. RealUpdate calls OnBuffUpdate, which removes the
 * buff once the time since OnBuffAdd or the last OnBuffOverlap exceeds lastTime; a negative
 * lastTime never expires. OnBuffAdd records the start time and spawns the effect prefab on the
 * owner, and OnBuffRemove destroys the effect, clears all references and destroys the buff's
 * GameObject. RemoveBuff goes through the owner unit's RemoveBuff when a unit is found, and calls
 * OnBuffRemove directly otherwise.
 */
using UnityEngine;

namespace valriren
{
	public abstract class Buff : PvpBehaviour
	{
		#region define variable
		public BuffIdEnum buffID;
		public string idString 	{ get { return buffID.ToString(); } }
		
		public GameObject buffEffectPrefab;
		
		[HideInInspector]
		public GameObject sender;
		[HideInInspector]
		public GameObject owner;	// 不可以用transform.parent来查找，因为当击退的时候，target会变成projectile的parent，从而丢失目标
		
		public float lastTime = 5;		// 状态持续时间

		public bool lastForever { get { return lastTime < 0; } }

		protected float timeStart;
		protected GameObject buffEffect;
		protected BaseUnit m_senderUnit;
		protected BaseUnit m_ownerUnit;

		/// <summary>
		/// Looked up from sender through UnitManager and cached until OnBuffRemove clears it; a
		/// failed lookup is retried on the next read.
		/// </summary>
		public BaseUnit senderUnit 
		{
			get {
				if (m_senderUnit == null) {
					m_senderUnit = UnitManager.GetUnit(sender);
				}
				return m_senderUnit;
			}
		}

		public BaseUnit ownerUnit 
		{
			get {
				if (m_ownerUnit == null) {
					m_ownerUnit = UnitManager.GetUnit(owner);
				}
				return m_ownerUnit;
			}
		}

		/// <summary>
		/// E.g. started at 10 with lastTime 5, it times out once the time passes 15.
		/// </summary>
		public virtual bool isTimeout { get { return lastForever ? false : PvpTime.time > (timeStart + lastTime); } }
		#endregion

		protected override void RealUpdate ()
		{
			OnBuffUpdate ();
		}

		#region buff interface
		public virtual void OnBuffAdd ()
		{
			// record buff begin time
			timeStart = PvpTime.time;
			
			// create effect
			CreateEffect (buffEffectPrefab);
		}
		
		public virtual void OnBuffRemove ()
		{
			Destroy(buffEffect);
			
			sender = null;
			owner = null;

			timeStart = 0;
			m_ownerUnit = null;
			m_senderUnit = null;

			// 销毁buff或者交给Pvp Pool管理
			Destroy (gameObject);
		}
		
		public virtual void OnBuffOverlap ()
		{
			// recorde buff begin time
			timeStart = PvpTime.time;
		}
		
		public virtual void OnBuffUpdate ()
		{
			// check timeout
			if (isTimeout)
			{
				RemoveBuff ();
				return;
			}
		}
		
		public virtual void RemoveBuff ()
		{
			if (ownerUnit)
				ownerUnit.RemoveBuff (this);
			else
				OnBuffRemove ();
		}
		#endregion
		
		#region static interface
		/// <summary>
		/// Creates a bare Buff_Empty parented under the target with owner and sender set; returns
		/// null for a null target, and does not call OnBuffAdd.
		/// </summary>
		public static Buff AddEmptyBuff (GameObject target, GameObject sender)
		{
			if (target == null)
				return null;
			
			GameObject go = new GameObject ("Buff_Empty");
			if (go == null)
				return null;
			
			Buff buf = go.AddComponent<Buff_Empty> ();
			if (buf == null)
				return null;
			
			buf.transform.parent = target.transform;
			buf.sender = sender;
			buf.owner = target;
			
			buf.gameObject.SetActive (true);
			
			return buf;
		}
		#endregion
		
		#region buff effect
		protected virtual void CreateEffect (GameObject effectPrefab)
		{
			buffEffect = EffectManager.CreateEffect (owner, effectPrefab);
		}
		
		/// <summary>
		/// An effect with an EffectBase destroys itself; any other object goes back through the
		/// pool.
		/// </summary>
		protected void Destroy (GameObject buffEffect)
		{
			if (buffEffect != null)
			{
				EffectBase effect = buffEffect.GetComponent<EffectBase> ();
				if (effect)
				{
					effect.DestroyEffect ();
				}
				else
				{
					PoolUtil.DestroyWithPool (buffEffect);
				}
				
				buffEffect = null;
			}
		}
		#endregion
	}
}
