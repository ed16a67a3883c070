// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite and tk2dSlicedSprite: keep the sprite, colour, scale and order set on them; draw nothing.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
    [SerializeField]
    protected tk2dSpriteCollectionData collection;
    protected tk2dSpriteCollectionData collectionInst;

    [SerializeField]
    protected Color _color = Color.white;
    [SerializeField]
    protected Vector3 _scale = Vector3.one;
    [SerializeField]
    protected int _spriteId = 0;

    int mSortingOrder = 0;

    public tk2dSpriteCollectionData Collection
    {
        get { return collection; }
        set
        {
            collection = value;
            collectionInst = (value != null) ? value.inst : null;
        }
    }

    public Color color
    {
        get { return _color; }
        set { _color = value; }
    }

    public Vector3 scale
    {
        get { return _scale; }
        set
        {
            if (value != _scale)
            {
                _scale = value;
                Build();
            }
        }
    }

    public int spriteId
    {
        get { return _spriteId; }
        set
        {
            if (value != _spriteId)
            {
                _spriteId = value;
                Build();
            }
        }
    }

    /// <summary>
    /// A negative x scale flips the sprite.
    /// </summary>
    public bool FlipX
    {
        get { return _scale.x < 0f; }
        set { scale = new Vector3(Mathf.Abs(_scale.x) * (value ? -1f : 1f), _scale.y, _scale.z); }
    }

    /// <summary>
    /// Kept here and on the renderer, if the object has one.
    /// </summary>
    public int SortingOrder
    {
        get { return mSortingOrder; }
        set
        {
            mSortingOrder = value;
            Renderer r = GetComponent<Renderer>();
            if (r != null)
            {
                r.sortingOrder = value;
            }
        }
    }

    public tk2dSpriteDefinition CurrentSprite
    {
        get
        {
            if (collectionInst == null && collection != null)
            {
                collectionInst = collection.inst;
            }
            return (collectionInst != null && collectionInst.IsValidSpriteId(_spriteId)) ? collectionInst.spriteDefinitions[_spriteId] : null;
        }
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    public int GetSpriteIdByName(string name)
    {
        return (collectionInst != null) ? collectionInst.GetSpriteIdByName(name) : (collection != null ? collection.GetSpriteIdByName(name) : 0);
    }

    public void SetSprite(int newSpriteId)
    {
        spriteId = newSpriteId;
    }

    /// <summary>
    /// False, and the sprite stays, when the collection has no sprite of that name.
    /// </summary>
    public bool SetSprite(string spriteName)
    {
        tk2dSpriteCollectionData data = (collectionInst != null) ? collectionInst : collection;
        int id = (data != null) ? data.GetSpriteIdByName(spriteName, -1) : -1;
        if (id != -1)
        {
            SetSprite(id);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The local box of the current sprite, scaled.
    /// </summary>
    public Bounds GetBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null)
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        Vector3 center = def.boundsData[0];
        Vector3 size = def.boundsData[1];
        return new Bounds(new Vector3(center.x * _scale.x, center.y * _scale.y, center.z * _scale.z),
            new Vector3(Mathf.Abs(size.x * _scale.x), Mathf.Abs(size.y * _scale.y), Mathf.Abs(size.z * _scale.z)));
    }

    protected int GetNumVertices()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        return (def != null) ? def.positions.Length : 0;
    }

    /// <summary>
    /// Rebuilds the mesh; nothing is drawn, so only the vertex positions are worked out.
    /// </summary>
    public virtual void Build()
    {
    }
}

public class tk2dSprite : tk2dBaseSprite
{
    /// <summary>
    /// This project's 2D Toolkit lets a sprite keep a material set from outside with it.
    /// </summary>
    public bool externalMaterial = false;

    /// <summary>
    /// The vertices of the current sprite, scaled.
    /// </summary>
    public override void Build()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null)
        {
            return;
        }
        int n = GetNumVertices();
        SetPositions(new Vector3[n], new Vector3[def.normals.Length > 0 ? n : 0], new Vector4[def.tangents.Length > 0 ? n : 0]);
    }

    protected virtual void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
    {
        tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];
        int numVertices = GetNumVertices();
        for (int i = 0; i < numVertices; ++i)
        {
            positions[i] = new Vector3(def.positions[i].x * _scale.x, def.positions[i].y * _scale.y, def.positions[i].z * _scale.z);
        }
        for (int i = 0; i < normals.Length; ++i)
        {
            normals[i] = def.normals[i];
        }
        for (int i = 0; i < tangents.Length; ++i)
        {
            tangents[i] = def.tangents[i];
        }
    }
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    Vector2 _dimensions = new Vector2(50f, 50f);

    public float borderLeft = 0.2f;
    public float borderRight = 0.2f;

    /// <summary>
    /// Size in pixels.
    /// </summary>
    public Vector2 dimensions
    {
        get { return _dimensions; }
        set { _dimensions = value; }
    }
}
