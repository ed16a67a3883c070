/*
 * Animates a UISprite's fill amount. Show activates the object and fills the sprite from 0 to 1,
 * and Hide empties it and then deactivates the object, each in ten equal steps spread over m_time.
 * Both return m_time so a caller can wait for the animation to finish.
 */
using UnityEngine;
using System.Collections;

public class UI_SpriteFillAnimation : MonoBehaviour
{
	UISprite m_sprite;
	public float m_time = 0.3f;
	
	void Awake () 
	{
		m_sprite = GetComponent<UISprite>();
	}
				
	void Update () 
	{
	
	}

	public float Show () 
	{
		gameObject.SetActive (true);
		StopAllCoroutines();
		StartCoroutine(ShowAnimation());

		return m_time;
	}

	IEnumerator ShowAnimation()
	{
		int _step = 10;
		// With the default m_time of 0.3, each step waits 0.03 s and adds 0.1 of fill.
		float _t = m_time/_step;
		float _v = 1.0f/_step;
		m_sprite.fillAmount = 0;
		m_sprite.invert = true;
		while (m_sprite.fillAmount < 1) 
		{
			m_sprite.fillAmount += _v;
			yield return new WaitForSeconds(_t);
		} 
	}

	public float Hide()
	{
		if (m_sprite && m_sprite.gameObject.activeInHierarchy)
			StartCoroutine (HideAnimation ());
		return m_time;
	}

	IEnumerator HideAnimation()
	{
		m_sprite = GetComponent<UISprite>();
		int _step = 10;
		float _t = m_time/_step;
		float _v = 1.0f/_step;
        while (m_sprite.fillAmount > 0)
		{
            m_sprite.fillAmount -= _v;
			yield return new WaitForSeconds(_t);
		}
		gameObject.SetActive (false);
	}

}
