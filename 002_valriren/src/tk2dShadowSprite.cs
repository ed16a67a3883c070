/*
 * A tk2d sprite whose mesh is drawn as a skewed, flattened shadow. SetPositions builds the usual
 * scaled positions, normals and tangents from the sprite definition, then passes the positions
 * through a shadow matrix. The matrix is rebuilt with fixed values on every call, so values set
 * through setShadowInfo are replaced whenever positions are rebuilt.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class tk2dShadowSprite : tk2dSprite
{
    private Matrix4x4 m_shadowMatrix;

    public tk2dShadowSprite()
	{
	}

    /// <summary>
    /// Composes translate * shear * y-scale: y is scaled first, then x and z each gain tortuosity
    /// times y, then pos is added. Example with pos (60,0,0), tortuosity 2 and scalY 0.5: vertex
    /// (0,10,0) becomes (0,5,0), then (10,5,10), then (70,5,10).
    /// </summary>
    public void setShadowInfo(Vector3 pos, float tortuosity, float scalY)
    {
        m_shadowMatrix = Matrix4x4.identity;
        Matrix4x4 first = Matrix4x4.identity;
        first.SetColumn(1, new Vector3(tortuosity, 1, tortuosity));
        Matrix4x4 second = Matrix4x4.identity;
        second.SetTRS(pos, Quaternion.identity, Vector3.one);
        Matrix4x4 last = Matrix4x4.Scale(new Vector3(1f, scalY, 1f));
        m_shadowMatrix = second * first*last;
    }

    private void setShadowVetices(UnityEngine.Vector3[] vertices)
    {
        setShadowInfo(new Vector3(60.0f,0,0),2.0f,.5f);
        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i]= m_shadowMatrix.MultiplyPoint(vertices[i]);
        }
    }

    protected override void SetPositions(Vector3[] positions, Vector3[] normals, Vector4[] tangents)
    {
        tk2dSpriteDefinition def = collectionInst.spriteDefinitions[spriteId];
        int numVertices = GetNumVertices();
        for (int i = 0; i < numVertices; i++)
        {
            positions[i].x = (def.positions[i].x * _scale.x);
            positions[i].y = (def.positions[i].y * _scale.y);
            positions[i].z = (def.positions[i].z * _scale.z);
        }
        if (normals.Length > 0)
        {
            for (int j = 0; j < numVertices; j++)
            {
                normals[j] = def.normals[j];
            }
        }
        if (tangents.Length > 0)
        {
            for (int k = 0; k < numVertices; k++)
            {
                tangents[k] = def.tangents[k];
            }
        }

        setShadowVetices(positions);
    }

}
