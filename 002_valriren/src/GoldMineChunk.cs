/*
 * Turns a chunk component on or off, logs the new state, then starts the chunk when shown or
 * clears it when hidden.
 */
using UnityEngine;
using valriren;

public class GoldMineChunk : MonoBehaviour
{
	public ChunkComponent m_chunk;

	public void ShowChunk(bool toShow)
	{
		m_chunk.enabled = toShow;
		UniLog.Log(string.Concat(new object[]
		{
			"ShowChunk ---- ",
			gameObject.name,
			":",
			m_chunk.enabled
		}));
		if (toShow)
		{
			m_chunk.beginChunk();
		}
		else
		{
			m_chunk.clear();
		}
	}
}
