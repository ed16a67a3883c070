/*
 * Watches which chunk type covers the object's position. Whenever it differs from the last value
 * seen, it sends OnRaceChanged with the converted race to components on the same object.
 */
using UnityEngine;

namespace valriren
{
    public class CaptureByChunk : PvpBehaviour
    {
        WarOfChunkSys m_chunkSys;
        WarOfChunkSys.WarOfChunkType preChunkTag = WarOfChunkSys.WarOfChunkType.Unknown;
	    protected override void RealAwake()
	    {
	        // Seeding from the current chunk means the first update sends nothing for the starting
	        // area.
	        preChunkTag = GetChunkTag();
	    }

	    protected override void RealUpdate()
	    {
	        var tag = GetChunkTag();
	        if (tag != preChunkTag)
	        {
	            preChunkTag = tag;
	            SendMessage("OnRaceChanged", WarOfChunkSys.convertRace(tag), SendMessageOptions.DontRequireReceiver);
	        }
	    }

        WarOfChunkSys.WarOfChunkType GetChunkTag()
        {
            if (m_chunkSys == null)
            {
                // Without the level singleton the tag reads Neutral, and the lookup is retried
                // every frame until an instance exists.
                if (LevelSingleton<WarOfChunkSys>.Instance == null)
                    return WarOfChunkSys.WarOfChunkType.Neutral;
                m_chunkSys = LevelSingleton<WarOfChunkSys>.Instance;
            }
            return m_chunkSys.checkChunkTag(transform.position);
        }
    }
}
