/*
 * Sets one component's enabled flag and succeeds at once, leaving a null component alone.
 */
using UnityEngine;
using NodeCanvas;
using NodeCanvas.Variables;

namespace valriren
{
	[Name("Enable(Disable) Component")]
	[Category("#Siege.Level/GameObject")]
	public class Action_EnableComponent : ActionTask
	{
		public MonoBehaviour comp;
		public bool isEnabled = true;

		protected override void OnExecute()
		{
			if (this.comp != null)
			{
				this.comp.enabled = this.isEnabled;
			}
			EndAction(true);
		}

		protected override string info
		{
			get
			{
				if (comp == null)
				{
					// The label uses rich-text colors: red when no component is set, otherwise
					// green Enable or red Disable. It then shows the component and, after a blank
					// line, its full transform path.
					return "<color=#ff0000ff>Component not set</color>";
				}
				return (isEnabled ? "<color=#00ff00ff>Enable" : "<color=#ff0000ff>Disable") + "</color> " + comp.ToString() + "\n\n" + comp.transform.GetFullName(false);
			}
		}
  }
}
