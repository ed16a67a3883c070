/*
 * Shows the corruption state of a LevelElement_CorruptionDish. On Start it copies the corruption
 * unit's sprite into unitSprite and subscribes to progress changes; OnDestroy unsubscribes. Each
 * change drives a bar that is visible only while the dish is corrupting.
 */
using UnityEngine;
using valriren;

public class UI_LevelElement_CorruptionDish : MonoBehaviour 
{
	public LevelElement_CorruptionDish corruptionDish;

	public tk2dSprite unitSprite;

	public Tk2d_ProgressBar progressBar;

	private Color colorStart = Color.green;

	//Dark fuchsia
	private Color colorEnd = new Color(193.0f/255.0f, 16.0f/255.0f, 212.0f/255.0f);

	// Use this for initialization
	void Start () 
	{
		if (corruptionDish && corruptionDish.corruptionUnit && unitSprite)
		{
			tk2dSprite sprite = unitSprite.GetComponent<tk2dSprite>();
			tk2dSprite corruptionSprite = corruptionDish.corruptionUnit.GetComponent<tk2dSprite>();
			if (sprite && corruptionSprite) 
			{
				sprite.Collection = corruptionSprite.Collection;
				sprite.spriteId = corruptionSprite.spriteId;
			}
		}

		if (corruptionDish)
		{ 
			corruptionDish.OnProgressChange += OnProgressChange;
		}	
	}
	
	void OnDestroy ()
	{
		if (corruptionDish)
		{
			corruptionDish.OnProgressChange -= OnProgressChange;
		}
	}

	void OnProgressChange(float corruptionPercent)
	{
		if (corruptionDish && progressBar)
		{
			if (corruptionDish.isCorrupting)
			{
				progressBar.gameObject.SetActive(true);
				// Example: percent 0 gives green and a full bar, 0.5 gives the colour halfway to
				// fuchsia and a half bar, and 1 gives fuchsia and an empty bar.
				progressBar.color = Color.Lerp(colorStart, colorEnd, corruptionPercent);
				// Clamp keeps the value in 0..1 even if the percent leaves that range.
				progressBar.value = Mathf.Clamp01(1f - corruptionPercent);
			}
			else
			{
				progressBar.gameObject.SetActive(false);
			}
		}
	}
}
