/*
 * Defines a level's lifecycle: OnInit always runs the three Init steps in a fixed order (before
 * data, apply data, after data), and subclasses supply every stage.
 */
namespace valriren
{
	public abstract class AbstractLevelController
	{
		public void OnInit()
		{
			Init_PreApplyData();
			Init_ApplyData();
			Init_PostApplyData();


		}
		abstract protected void Init_PreApplyData();
		abstract protected void Init_ApplyData();
		abstract protected void Init_PostApplyData();
		abstract public void OnLevelLoaded();
		abstract public void OnStart();
		abstract public void OnLevelUpdate();
		abstract public void OnLevelQuit();
	}
}
