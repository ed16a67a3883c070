// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: the sprite definitions a collection holds, looked up by id or name.
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;

    /// <summary>
    /// Centre and size of the sprite in local space.
    /// </summary>
    public Vector3[] boundsData = new Vector3[] { Vector3.zero, Vector3.zero };
    public Vector3[] positions = new Vector3[0];
    public Vector3[] normals = new Vector3[0];
    public Vector4[] tangents = new Vector4[0];
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
    public Material[] materials = new Material[0];

    /// <summary>
    /// The collection to use at run time; platform-specific copies are not made here.
    /// </summary>
    public tk2dSpriteCollectionData inst
    {
        get { return this; }
    }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
    }

    /// <summary>
    /// The id of the sprite with that name, or 0 when there is none.
    /// </summary>
    public int GetSpriteIdByName(string name)
    {
        return GetSpriteIdByName(name, 0);
    }

    public int GetSpriteIdByName(string name, int defaultValue)
    {
        for (int i = 0; i < spriteDefinitions.Length; ++i)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
            {
                return i;
            }
        }
        return defaultValue;
    }
}
