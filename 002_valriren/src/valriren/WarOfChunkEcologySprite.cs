/*
 * Shows one of three tag sprites, for the Neutral, Union and Alien types, and cross-fades between
 * them. On Start, and again when the pool respawns the object, initState shows the sprite for the
 * stored type at full white and hides the other two. It also registers changeTag with the level's
 * WarOfChunkSys for this position. When changeTag gets a new type, it switches the current sprite
 * and activates it. Each Update then lowers the alpha of the other active sprites by deltaTime
 * times m_fFadeSpeed and turns each off at zero. The same step raises the current sprite's alpha
 * until it reaches 1, which ends the fade. All three sprites must be assigned, or each of these
 * steps returns at once.
 */
using UnityEngine;

namespace valriren
{
	public class WarOfChunkEcologySprite : MonoBehaviour
	{
		public tk2dSprite m_playerSprite = null;
		public tk2dSprite m_playerAISprite = null;
		public tk2dSprite m_noneSprite = null;
		/// <summary>
		/// This is the alpha change per second: at 1 a full fade takes one second, at 2 it takes
		/// half a second.
		/// </summary>
		public float m_fFadeSpeed = 1.0f;
		private tk2dSprite m_currentSprite = null;
		/// <summary>
		/// This is set once the current sprite reaches alpha 1. Update skips all fading until
		/// changeTag clears it.
		/// </summary>
		private bool 	m_currentSpriteFadeCompleted = false;
		/// <summary>
		/// The type starts as Neutral, so the first initState shows m_noneSprite.
		/// </summary>
		private WarOfChunkSys.WarOfChunkType m_playerRace = WarOfChunkSys.WarOfChunkType.Neutral;
		
		void Start()
		{
			initState();
		}
		
		void Update()
		{
			changeUpdate();
		}
		
		void Awake()
		{
			PoolUtil.RegisterOnSpawnedEvent(gameObject, OnSpawned);
			PoolUtil.RegisterOnDespawnedEvent(gameObject, OnDespawned);
		}
		void OnSpawned()
		{
			// A pooled object keeps its last type, so a respawn shows that type's sprite at once
			// with no fade.
			initState();
		}
		void OnDespawned()
		{
			
		}
		
		private bool checkSprite()
		{
			if (null == m_playerSprite)
					return false;
			if (null == m_playerAISprite)
					return false;
			if (null == m_noneSprite)
					return false;
			return true;
		}
		
		private void initState()
		{
			if (!checkSprite())
			{
				return;
			}
			
			updateTagState();

			// Without a WarOfChunkSys in the level, changeTag is never registered and the sprite
			// keeps its starting type.
			if (LevelSingleton<WarOfChunkSys>.Instance)
			{
				LevelSingleton<WarOfChunkSys>.Instance.registerEcology(changeTag, transform.position);
			}
		}
		
		private void changeUpdate()
		{
			if (!checkSprite())
			{
				return;
			}
			// The current sprite is set by initState; until then, Update does nothing.
			if (null == m_currentSprite)
				return;
			
			//--------------------------------
			//如果颜色过度记录为完成，则退出
			//--------------------------------
			if (m_currentSpriteFadeCompleted)
				return;
			
			// For example, a 0.02 s frame at speed 1.5 moves each alpha by 0.03.
			float reduceAlpha = PvpTime.deltaTime * m_fFadeSpeed;
			
			// Every active sprite other than the current one fades out, so a sprite left half
			// faded by an earlier change keeps fading as well.
			reduceSpriteFade(m_noneSprite, reduceAlpha);
			reduceSpriteFade(m_playerSprite, reduceAlpha);
			reduceSpriteFade(m_playerAISprite, reduceAlpha);
			
			addCurrentSpriteFade(reduceAlpha);
		}
		
		//--------------------------------------
		//此函数负责，控制显示玩家标签，玩家AI标签与普通状态标签
		//--------------------------------------
		private void changeTag(WarOfChunkSys.WarOfChunkType playerTag)
		{
			if (!checkSprite())
			{
				return;
			}
			// Changes that arrive before initState has picked a sprite are ignored.
			if (null == m_currentSprite)
				return;
			
			//-----------------------------------------------
			//要修改的种族是当前种族，则不用处理,直接退出
			//-----------------------------------------------
			if (playerTag == m_playerRace)
				return;
			
			//-----------------------------------------------
			//纪录修改的种族，用为修改淡入淡出
			//-----------------------------------------------
			m_playerRace = playerTag;
			// A type other than these three leaves m_currentSprite unchanged, even though
			// m_playerRace has already been updated.
			switch(m_playerRace)
			{
			case WarOfChunkSys.WarOfChunkType.Neutral:
				m_currentSprite = m_noneSprite;
				break;
			case WarOfChunkSys.WarOfChunkType.Union:
				m_currentSprite = m_playerSprite;
				break;
			case WarOfChunkSys.WarOfChunkType.Alien:
				m_currentSprite = m_playerAISprite;
				break;
			}
			
			//-----------------------------------------------
			//将Sprite显示，消失动作在ChangeUpdate函数中呀控制
			//------------------------------------------------
			if (null != m_currentSprite)
			{
				// A newly chosen sprite fades in from its stored alpha. That is 0 if it was hidden
				// by a fade or by updateTagState.
				m_currentSprite.gameObject.SetActive(true);
			}
			m_currentSpriteFadeCompleted = false;
		}
		
		private void reduceSpriteFade(tk2dSprite reduceSprite, float reduceAlpha)
		{
			if (null == reduceSprite)
				return;
			
			//------------------------------------------------
			//改标签不显示或当前标签，退出
			//------------------------------------------------
			if (!(reduceSprite.gameObject.activeSelf) || m_currentSprite == reduceSprite)
				return;
			
			
			UnityEngine.Color tmpColor = reduceSprite.color;
			
			tmpColor.a = tmpColor.a - reduceAlpha;
			
			
			// Once the alpha reaches zero the sprite is deactivated, so later frames skip it.
			if (0f >= tmpColor.a)
			{
				tmpColor.a = 0f;
				reduceSprite.gameObject.SetActive(false);
			}
			reduceSprite.color = tmpColor;
		}
		
		private void addCurrentSpriteFade(float reduceAlpha)
		{
			if (null == m_currentSprite)
			{
				return;
			}
			//-----------------------------------------------------
			//颜色淡入淡出为完成或当前精灵为空，则退出
			//-----------------------------------------------------
			if (m_currentSpriteFadeCompleted ||
				null == m_currentSprite)
			{
				return;
			}
			
			UnityEngine.Color tmpColor = m_currentSprite.color;
			tmpColor.a = tmpColor.a + reduceAlpha;
			// For example, with alpha 0.98 and a step of 0.03 the sum is 1.01, which is clamped to
			// 1 and ends the fade.
			if (1f <= tmpColor.a)
			{
				tmpColor.a = 1f;
				m_currentSpriteFadeCompleted = true;
			}
			m_currentSprite.color = tmpColor;
		}
		
		//------------------------------------------------------------------------
		//更新当前标签状态或不修改淡入淡出效果
		//------------------------------------------------------------------------
		private void updateTagState()
		{
			switch(m_playerRace)
			{
			case WarOfChunkSys.WarOfChunkType.Neutral:
				m_currentSprite = m_noneSprite;
				// Each hidden sprite keeps white RGB with alpha 0, so a later fade-in starts fully
				// transparent.
				m_playerSprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_playerSprite.gameObject.SetActive(false);
				m_playerAISprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_playerAISprite.gameObject.SetActive(false);
				break;
			case WarOfChunkSys.WarOfChunkType.Union:
				m_currentSprite = m_playerSprite;
				m_playerAISprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_playerAISprite.gameObject.SetActive(false);
				m_noneSprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_noneSprite.gameObject.SetActive(false);
				break;
			case WarOfChunkSys.WarOfChunkType.Alien:
				m_currentSprite = m_playerAISprite;
				m_playerSprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_playerSprite.gameObject.SetActive(false);
				m_noneSprite.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0f);
				m_noneSprite.gameObject.SetActive(false);
				break;
			}
			// The current sprite appears at full opacity at once, and the completed flag stops
			// Update from fading anything until the next change.
			m_currentSprite.color = UnityEngine.Color.white;
			m_currentSpriteFadeCompleted = true;
			m_currentSprite.gameObject.SetActive(true);
		}
	}
}
