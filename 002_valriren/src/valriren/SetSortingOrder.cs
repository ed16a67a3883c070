using UnityEngine;
using System.Collections.Generic;
namespace valriren {
/**
   Iterates through all descendent objects of this one at Awake time,
   setting their sorting order from the base center of this object.
 */
public class SetSortingOrder : MonoBehaviour
{
    tk2dBaseSprite[] m_SpriteList;
    public Vector3 baseCenter = Vector3.zero;    // offset from this object's position to sorting reference point.
    // Use this for initialization
    void Awake()
    {
        initOrder();
    }

    public void initOrder()
    {
        // Includes inactive sprites. Must run before refresh or getOcclusionBounds, since
        // m_SpriteList is null until then.
        m_SpriteList = GetComponentsInChildren<tk2dBaseSprite>(true);
        refresh();
    }

    /////refresh frequently if necessary
    public void refresh()
    {
        // Every sprite under this object gets the same order, taken from one reference point, so
        // the group sorts as a single unit.
        for (int i = 0; i < m_SpriteList.Length; ++i)
        {
            // We calculate the SortingOrder from the baseCenter coordinate because the object's transform.position
            // may be modified to make the layout of a group of them make some sense
            m_SpriteList[i].SortingOrder = UtilExtern.CalculateSortingOrder(BaseCenterWorldCoordinate);
        }
    }

    /////让障碍物的影子不遮挡人物,将人物的影子放入障碍物的mask   
    Bounds makeSpriteMask(tk2dBaseSprite sprite, Vector3 obstacleBasePos)
    {
        // Cloned so the clamping below never changes the sprite definition's own vertex array. The
        // obstacleBasePos parameter is not read; the base y comes from this object.
        Vector3[] maskBoundsPoint = sprite.CurrentSprite.positions.Clone() as Vector3[];
        if (maskBoundsPoint.Length == 0)
        {
            return new Bounds(sprite.transform.position, Vector3.zero);
        }
        //// 获取全部的坐标转换后的结果
        for (int i = 0; i < maskBoundsPoint.Length; ++i)
        {
            Vector3 tempPos = sprite.transform.localToWorldMatrix.MultiplyPoint(maskBoundsPoint[i]);
            ////要求坐标最终的y坐标都应该大于障碍物底端的y坐标    否则当y坐标小时 ，计算出来的边框会偏小  导致角色身体一半还在阴影中 确无法检测到    
            tempPos.y = Mathf.Max(tempPos.y, BaseCenterWorldCoordinate.y);
            maskBoundsPoint[i] = tempPos;
        }
        Vector3 startPos = maskBoundsPoint[0];
        Bounds newBounds = new Bounds(startPos, Vector3.zero);
        for (int i = 1; i < maskBoundsPoint.Length; ++i)
        {
            Vector3 tempPos = maskBoundsPoint[i];
            newBounds.Encapsulate(tempPos);
        }
        return newBounds;
    }

    public List<Bounds> getOcclusionBounds()
    {
        //可能动态建筑的截面层变化了 需要重新遍历一遍
        initOrder();
        List<Bounds> list = new List<Bounds>();
        for (int i = 0; i < m_SpriteList.Length; ++i)
        {
            // Only sprites on layer 15 produce occlusion bounds.
            if (m_SpriteList[i].gameObject.layer != 15)
            {
                continue;
            }
            Bounds bounds = makeSpriteMask(m_SpriteList[i], BaseCenterWorldCoordinate);
            //////避免包含障碍物区域导致不完美包裹人物 扩大一小部分
            bounds.size += Vector3.one * OcclusionPenetrateManager.OcclusionGridSize * 2;
            list.Add(bounds);
        }
        return list;
    }
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawCube(BaseCenterWorldCoordinate, Vector3.one * 10);
    }

    /// <summary>
    /// z is forced to 0 on every access, so the stored offset and the reference point always lie on
    /// the z = 0 plane relative to the transform.
    /// </summary>
    Vector3 BaseCenterWorldCoordinate
    {
        get
        {
            baseCenter.z = 0;
            return transform.position + baseCenter;
        }
        set
        {
            baseCenter.z = 0;
            // Moves the transform so that the reference point, not the pivot, lands on the given
            // value.
            transform.position = value - baseCenter;
        }
    }

}
}
