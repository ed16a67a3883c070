/*
 * Keeps one waiting indicator, loaded lazily from a resource path. Show reparents it under the
 * given transform at unit scale and activates it; Hide deactivates it.
 */
using UnityEngine;

public class UI_Waiting:MonoBehaviour
{

   /// <summary>
   /// 实例...
   /// </summary>
    static UI_Waiting mInstance;

    static UI_Waiting  Instance
    {
        get {
            if (mInstance == null)
            {
                mInstance = valriren.UtilGO.Load<UI_Waiting>("UI/Framework/UIWaiting");
            }
            return mInstance;
        }
    }


    public static void Show(Transform parent,float zoffset = 0)
    {

        Instance.transform.parent = parent;
        Instance.transform.localScale = new Vector3(1f, 1f, 1f);
        // The indicator sits at the parent's origin, moved only along z by zoffset.
        Instance.transform.localPosition = new Vector3(0f, 0f, zoffset);
        Instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        Instance.gameObject.SetActive(false);
    }
}
