/*
 * Cross-fades a set of tk2d sprites. On each physics step the sprite at the selected index gains
 * 0.01 alpha, capped at 1, and every other sprite loses 0.01, floored at 0, so a full fade takes
 * 100 fixed steps.
 */
using UnityEngine;
using valriren;

public class EnvironmentUnitComponent : MonoBehaviour
{
	/// <summary>
	/// spriteArray对应的索引
	/// </summary>
	int m_mainIndex;

	/// <summary>
	/// TKengine的Sprite数组
	/// </summary>
    public tk2dSprite[] m_SpriteArray = new tk2dSprite[0];

    void FixedUpdate()
    {
		for (int i = 0; i < m_SpriteArray.Length; i++)
		{
			if (i == m_mainIndex)
			{
				Color itrColor = m_SpriteArray[i].color;
				itrColor.a = Mathf.Min(itrColor.a + 0.01f, 1f);
				m_SpriteArray[i].color = itrColor;
			}
			else
			{
				Color itrColor = m_SpriteArray[i].color;
				itrColor.a = Mathf.Max(itrColor.a - 0.01f, 0f);
				m_SpriteArray[i].color = itrColor;
			}
		}
    }

	public void setCurrentMainSprite(int mainIndex)
	{
		m_mainIndex = mainIndex;
	}
}
