/*
 * Static registry of UI panels keyed by name, with lazily found UIRoot and UICamera. Registered
 * panels are shown and hidden by toggling their active state; ShowUI for an unregistered name
 * instantiates the "UI/" prefab of that name under the UIRoot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace valriren
{
    public class UIManager : UnityEngine.MonoBehaviour
    {
        protected static SortedList<string, GameObject> uiList = new SortedList<string, GameObject>();
        protected static UIRoot mUIRoot = null;
        protected static UICamera mCam = null;

        /// <summary>
        /// Searches the scene only while the cache is null or destroyed; if none exists, null is
        /// returned and the next call searches again.
        /// </summary>
        public static UICamera  uiCamara
        {
            get
            {
                if(mCam!=null)
                {
                    return mCam;
                }
                
                mCam = (UnityEngine.Object.FindObjectOfType(typeof(UICamera)) as UICamera);
                return mCam;
            }
        }

        public static UIRoot uiRoot
        {
            get
            {
                if(mUIRoot!=null)
                {
                    return mUIRoot;
                }
                
                mUIRoot = (UnityEngine.Object.FindObjectOfType(typeof(UIRoot)) as UIRoot);
                return mUIRoot;
            }
        }
        /// <summary>
        /// Null objects are ignored and the first object registered under a name stays; later
        /// registrations of that name are dropped until UnRegeistUI removes it.
        /// </summary>
        public static void RegeistUI(string uiName, GameObject go)
        {
            if(go==null)
            {
                return;
            }
            if(!uiList.ContainsKey(uiName))
            {
                uiList.Add(uiName, go);
            }
        }

        public static void UnRegeistUI(string uiName, GameObject go)
        {
            if(uiList.ContainsKey(uiName))
            {
                uiList.Remove(uiName);
            }
        }
        
        public static void ShowUI(string uiName)
        {
            if(uiList.ContainsKey(uiName))
            {
                uiList[uiName].SetActive(true);
            }
            else
            {
                // LoadUI does not add the new object to uiList, so repeated calls for such a name
                // instantiate again unless it gets registered.
                LoadUI(uiName);
            }
        }
        
        public static void HideUI(string uiName)
        {
            if(uiList.ContainsKey(uiName))
            {
                uiList[uiName].SetActive(false);
            }
        }
        
        public static GameObject LoadUI(string uiName)
        {
            GameObject go = GameMgr.Assets.Instantiate("UI/" + uiName);
            if(go!=null)
            {
                // Assigning transform.parent keeps the world position, so local scale and position
                // are reset afterward to put the panel at the root's origin at unit scale.
                if(uiRoot!=null)
                {
                    go.transform.parent = uiRoot.transform;
                }
                
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.SetActive(true);
            }
            return go;
        }
    }
}
