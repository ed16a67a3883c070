/*
 * Spawns pooled line effects from a source object to a single target and to each object in a
 * target list. It can optionally add node effects at both ends of each line. The source is either
 * the agent's object or a blackboard object. OnExecute checks the source and the prefab, calls
 * CreateLine once per target, and always ends the action in the same frame.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[Category("#Siege.Skill")]
	[Name("Create Line Effect")]
	public class Action_CreateLineEffect : ActionTask
	{
		public EffectBase nodeEffect;
		public LineEffectController linePrefab;
		public bool fromAgent = true;
		[HideInInspector]
		public BBGameObject from = new BBGameObject();
		/// <summary>
		/// Name of a tk2dSpriteAnimator attach point on the source. When it is found, lines start
		/// there instead of at the object's origin.
		/// </summary>
		public string fromAttachPoint = string.Empty;
		public BBGameObject to = new BBGameObject();
		public BBGameObjectList toList = new BBGameObjectList();
		/// <summary>
		/// A value of zero or less keeps the duration already set on the line prefab.
		/// </summary>
		public BBFloat duration = new BBFloat();

		protected override string info
		{
			get
			{
				string target = "Null";
				if (this.to.value != null) target = this.to.dataName;
				// When both targets are set, the list's name wins the label.
				if (this.toList.value != null) target = this.toList.dataName;
				return string.Format("Line Effect [{0}] to [{1}]", this.fromAgent ? "Agent" : this.fromObject.name, target);
			}
		}

		protected override string OnInit()
		{
			if (this.fromAgent && this.agent != null)
			{
				// Mirrors the agent into the from variable, although fromObject reads the agent
				// directly whenever fromAgent is set.
				this.from.value = this.agent.gameObject;
			}
			return base.OnInit();
		}

		protected GameObject fromObject
		{
			get { return this.fromAgent ? (!this.agent ? null : this.agent.gameObject) : (this.from == null ? null : this.from.value); }
		}

		protected override void OnExecute()
		{
			if (this.fromObject == null || this.linePrefab == null)
			{
				EndAction();
				return;
			}
			GameObject fromGo = this.fromObject;
			// The single target and the list are independent, so one run can draw lines to both.
			if (this.to != null && this.to.value != null)
			{
				CreateLine(fromGo, to.value, this.linePrefab, this.nodeEffect, this.duration.value, this.fromAttachPoint);
			}
			if (this.toList != null && this.toList.value != null)
			{
				foreach (GameObject toGo in this.toList.value)
				{
					CreateLine(fromGo, toGo, this.linePrefab, this.nodeEffect, this.duration.value, this.fromAttachPoint);
				}
			}

			EndAction();
		}

		protected void CreateLine(GameObject from, GameObject to, LineEffectController linePrefab, EffectBase nodeEffect, float duration, string attachPoint)
		{
			if (from == null || to == null || linePrefab == null) return;
			GameObject go = PoolUtil.InstantiateWithPool(linePrefab.gameObject);
			LineEffectController line = go.GetComponent<LineEffectController>();
			if (!string.IsNullOrEmpty(attachPoint))
			{
				tk2dSpriteAnimator anim = from.GetComponent<tk2dSpriteAnimator>();
				if (anim != null)
				{
					Transform attach = anim.GetAttachPoint(attachPoint);
					// Reassigning the parameter changes the source only for this call; the
					// caller's object is untouched.
					if (attach != null) from = attach.gameObject;
				}
			}
			if (line)
			{
				if (duration > 0f) line.m_Duration = duration;
				line.FireLine(from.transform, to.transform);
			}
			// go is reused for each spawned instance, so each instance is activated before the
			// variable moves on. The final SetActive covers the last instance, which is the line
			// itself without node effects, or the target-end node effect otherwise.
			if (nodeEffect)
			{
				go.SetActive(true);
				go = PoolUtil.InstantiateWithPool(nodeEffect.gameObject, from.transform.position);
				EffectBase fromNodeEffect = go.GetComponent<EffectBase>();
				if (fromNodeEffect) fromNodeEffect.AttachToObject(from);
				go.SetActive(true);

				go = PoolUtil.InstantiateWithPool(nodeEffect.gameObject, to.transform.position);
				EffectBase toNodeEffect = go.GetComponent<EffectBase>();
				if (toNodeEffect) toNodeEffect.AttachToObject(to);
			}
			go.SetActive(true);
		}
	}
}
