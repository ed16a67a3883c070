/*
 * Indexes the earth's map points by type and controls what they show and what a click on them
 * does. Init scans the child UI_3DEarthPoint components into per-type dictionaries and hides them.
 * The Add* calls then reveal single points by id and pick their sprites from a state code. A
 * point's OnSelected reaches PointClick through the static Instance, and PointClick passes the id
 * to the public delegate that matches the point type. Touch input is turned off in Start and
 * turned back on only when m_moveToHere reports that its move has finished.
 */
using valriren;
using valriren.Guide;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace valriren
{
public class UI_3DEarthLevel : MonoBehaviour
{

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; UI_3DEarthPoint reads it to route clicks, so it is
    /// null outside that span.
    /// </summary>
    public static UI_3DEarthLevel Instance;

    /// <summary>
    /// Each dictionary is keyed by pointID except area_dic, which is keyed by areaID; a
    /// MainLevelLarge point is stored in both area_dic and levels_dic.
    /// </summary>
    private Dictionary<int, UI_3DEarthPoint> homeland_dic = new Dictionary<int, UI_3DEarthPoint>();
    private Dictionary<int, UI_3DEarthPoint> special_dic = new Dictionary<int, UI_3DEarthPoint>();
    private Dictionary<int, UI_3DEarthPoint> area_dic = new Dictionary<int, UI_3DEarthPoint>();
    private Dictionary<int, UI_3DEarthPoint> levels_dic = new Dictionary<int, UI_3DEarthPoint>();
    private Dictionary<int, UI_3DEarthPoint> invasion_dic = new Dictionary<int, UI_3DEarthPoint>();
    private Dictionary<int, UI_3DEarthPoint> daily_dic = new Dictionary<int, UI_3DEarthPoint>();

    /// <summary>
    /// PointClick invokes at most one of these per click and skips any that is unset; it does not
    /// invoke daily_delegate.
    /// </summary>
    public System.Action<int> homeland_delegate;
    public System.Action<int> special_delegate;
    public System.Action<int> area_delegate;
    public System.Action<int> levels_delegate;
    public System.Action<int> invasion_delegate;
    public System.Action<int> daily_delegate;

    /// <summary>
    /// One-shot flag: the next Awake that sees it true turns on the line effects and clears it, so
    /// it affects only one load.
    /// </summary>
    public static bool ShowLineEffect = false;
    public GameObject LineEffect1;
    public GameObject LineEffect2;
    public bool isEditor;
    public MoveToHere m_moveToHere;

    // Use this for initialization
    void Awake()
    {
        Instance = this;
        // Paired with the unregister in OnDestroy so the callback does not outlive this object.
        m_moveToHere.RegisterMoveToDelegate(HandleOnMoveToComplete);

        if (ShowLineEffect)
        {
            ShowLineEffect = false;
            LineEffect1.SetActive(true);
            LineEffect2.GetComponent<Animator>().enabled = true;
        }
    }

    void Start()
    {
        // Touch stays off from here until HandleOnMoveToComplete runs, so taps and drags are
        // ignored while the camera is still moving.
        UI_EasyTouchDelegate.Instance.TouchEnabled = false;
    }

    void OnDestroy()
    {
        Instance = null;
        m_moveToHere.UnregisterMoveToDelegate(HandleOnMoveToComplete);
    }

    /// <summary>
    /// Runs when m_moveToHere finishes; only then is touch turned back on and the earth guide
    /// checked.
    /// </summary>
    private void HandleOnMoveToComplete()
    {
        UI_EasyTouchDelegate.Instance.TouchEnabled = true;
        GuideController.Instance.CheckEarthGuide();
    }

    /// <summary>
    /// These lookups return null for an unknown id instead of throwing; GetAreaPoint takes an
    /// areaID, and the other two take a pointID.
    /// </summary>
    public UI_3DEarthPoint GetAreaPoint(int id)
    {
        if (area_dic.ContainsKey(id))
        {
            return area_dic[id];
        }
        return null;
    }

    public UI_3DEarthPoint GetLevelsPoint(int id)
    {
        if (levels_dic.ContainsKey(id))
        {
            return levels_dic[id];
        }
        return null;
    }

    public UI_3DEarthPoint GetInvasionPoint(int id)
    {
        if (invasion_dic.ContainsKey(id))
        {
            return invasion_dic[id];
        }
        return null;
    }

    /// <summary>
    /// Indexes area_dic directly, so an unknown areaID throws KeyNotFoundException instead of
    /// returning null as GetAreaPoint does.
    /// </summary>
    public void AreaPlayAnimation(int id)
    {
        UI_3DEarthTouch.Instance.PlayAnimaiton(area_dic[id]);
    }

    /// <summary>
    /// Called from UI_3DEarthPoint.OnSelected with the clicked point's type and pointID.
    /// </summary>
    public void PointClick(EarthPointType type, int id)
    {
        // A click counts only when the field of view exactly equals one of the entries in
        // CameraMoveValues; at any other value the click is ignored.
        if (UI_3DEarthTouch.Instance.CameraMoveValues.Contains(UI_3DEarthTouch.Instance.m_camera.fieldOfView))
        {
            switch (type)
            {
                case EarthPointType.Homeland:
                    if (homeland_delegate != null)
                        homeland_delegate(id);
                    break;
                case EarthPointType.PVP:
                    if (special_delegate != null)
                        special_delegate(id);
                    break;
                // When fully zoomed out (field of view at m_cameraMax), a large main-level point
                // opens its whole area, using the areaID found through levels_dic by pointID; at
                // any other stop it opens the level itself.
                case EarthPointType.MainLevelLarge:
                    if (UI_3DEarthTouch.Instance.m_camera.fieldOfView == UI_3DEarthTouch.Instance.m_cameraMax)
                    {
                        if (area_delegate != null)
                            area_delegate(levels_dic[id].areaID);
                    }
                    else if (levels_delegate != null)
                        levels_delegate(id);
                    break;
                case EarthPointType.MainLevel:
                case EarthPointType.BranchLevel:
                    if (levels_delegate != null)
                        levels_delegate(id);
                    break;
                case EarthPointType.Invasion:
                    if (invasion_delegate != null)
                        invasion_delegate(id);
                    break;
                // Daily points do nothing when clicked, and neither do types with no case here,
                // such as SmallLevel and Area.
                case EarthPointType.Daily:
                    break;
            }
        }
    }

    /// <summary>
    /// Builds the dictionaries, then puts each indexed point in its starting state; Add* and Get*
    /// calls only find points indexed here.
    /// </summary>
    public void Init()
    {
        // An empty area_dic is taken to mean the scan has not run yet, so later calls only redo
        // the reset loops below; if no MainLevelLarge point exists, the scan runs again on every
        // call.
        if (area_dic.Count == 0)
        {
            // Collects points on all descendants of this object; with Unity's default, inactive
            // objects are left out.
            UI_3DEarthPoint[] list = transform.GetComponentsInChildren<UI_3DEarthPoint>();
            for (int i = 0; i < list.Length; i++)
            {
                switch (list[i].pointType)
                {
                    case EarthPointType.Homeland:
                        // On a duplicate id, the first point found keeps the slot; later ones are
                        // only logged and stay out of that dictionary.
                        if (!homeland_dic.ContainsKey(list[i].pointID))
                        {
                            homeland_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    case EarthPointType.PVP:
                        if (!special_dic.ContainsKey(list[i].pointID))
                        {
                            special_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    // A large main-level point is registered twice: by areaID for area lookups,
                    // and by pointID so PointClick and AddMainLevel can find it as a level.
                    case EarthPointType.MainLevelLarge:
                        if (!area_dic.ContainsKey(list[i].areaID))
                        {
                            area_dic.Add(list[i].areaID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].areaID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        if (!levels_dic.ContainsKey(list[i].pointID))
                        {
                            levels_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    case EarthPointType.MainLevel:
                    case EarthPointType.BranchLevel:
                    // SmallLevel points are indexed with the levels, though PointClick has no case
                    // for them.
                    case EarthPointType.SmallLevel:
                        if (!levels_dic.ContainsKey(list[i].pointID))
                        {
                            levels_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    case EarthPointType.Invasion:
                        if (!invasion_dic.ContainsKey(list[i].pointID))
                        {
                            invasion_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    case EarthPointType.Daily:
                        if (!daily_dic.ContainsKey(list[i].pointID))
                        {
                            daily_dic.Add(list[i].pointID, list[i]);
                        }
                        else
                        {
                            UniLog.LogError("discover repeating point id, " + list[i].pointID + " , " + list[i].gameObject.name + ", let game designer fix it.");
                        }
                        break;
                    // Points of any other type, such as Area, are not indexed and are left alone
                    // by the reset loops.
                    default:
                        break;
                }
            }
        }

        // In editor mode each point keeps its placed scale and ReSet records it as the baseline;
        // otherwise each point is shrunk to zero and stays hidden until an Add* call for its id. A
        // MainLevelLarge point is in two dictionaries, so it is handled twice.
        foreach (UI_3DEarthPoint item in homeland_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
        foreach (UI_3DEarthPoint item in special_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
        foreach (UI_3DEarthPoint item in area_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
        foreach (UI_3DEarthPoint item in levels_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
        foreach (UI_3DEarthPoint item in invasion_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
        foreach (UI_3DEarthPoint item in daily_dic.Values)
        {
            if (isEditor)
            {
                item.ReSet();
            }
            else
            {
                item.transform.localScale = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Shows the point at unit scale, then ReSet records that scale as the baseline Update resizes
    /// from; an id Init did not index is logged and ignored.
    /// </summary>
    public void AddHomeland(int id)
    {
        if (!homeland_dic.ContainsKey(id))
        {
            UniLog.LogError("error while add point to the earth, doesn't contain homeland point :" + id + ", let game designer fix it.");
            return;
        }
        homeland_dic[id].transform.localScale = Vector3.one;
        homeland_dic[id].ReSet();
    }

    public void AddSpecial(int id)
    {
        if (!special_dic.ContainsKey(id))
        {
            UniLog.LogError("error while add point to the earth, doesn't contain special point :" + id + ", let game designer fix it.");
            return;
        }
        special_dic[id].transform.localScale = Vector3.one;
        special_dic[id].ReSet();
    }

    /// <summary>
    /// A state outside 0 to 3 leaves the sprite unchanged but still shows the point.
    /// </summary>
    public void AddMainLevel(int id, int state)
    {
        // In editor mode Init already left each point visible at its placed scale, so the state
        // styling is skipped.
        if (isEditor)
        {
            return;
        }

        if (!levels_dic.ContainsKey(id))
        {
            UniLog.LogError("error while add point to the earth, doesn't contain main :" + id + ", let game designer fix it.");
            return;
        }

        levels_dic[id].transform.localScale = Vector3.one;
        

        // Large points only change sprite and keep their placed largeTrans scale; other level
        // points are also set to 0.8 alpha and a fixed 0.23 scale.
        if (levels_dic[id].pointType == EarthPointType.MainLevelLarge)
        {
            switch (state)
            {
                case 0:// complete and lock
                	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Strongpoint_CompleteLock");
                    break;
                case 1:// new
                	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Strongpoint_New");
                    break;
                case 2:// complete and occupy
                	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Strongpoint_Occupied");
                    break;
                case 3:// lock
                    levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Strongpoint_Lock");
                    break;
            }
        }
        else
        {
            // The 0.23 scale is set before ReSet below, so ReSet records it as largeTransScale;
            // the 0.8 alpha can later be replaced by the zoom-based alpha that
            // UI_3DEarthPoint.Update applies when the zoom changes.
            switch (state)
            {
                case 0:// complete and lock
					levels_dic[id].largeTk.color = new Color(1, 1,1, 0.8f);
                    levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_CompleteLock");
					levels_dic[id].largeTrans.localScale = new Vector3(0.23f, 0.23f, 1f);
                    break;
                case 1:// new
					levels_dic[id].largeTk.color = new Color(1, 1,1, 0.8f);
                    levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_New");
					levels_dic[id].largeTrans.localScale = new Vector3(0.23f, 0.23f, 1f);
                    break;
                case 2:// complete and occupy
					levels_dic[id].largeTk.color = new Color(1, 1,1, 0.8f);
                    levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_Occupied");
					levels_dic[id].largeTrans.localScale = new Vector3(0.23f, 0.23f, 1f);
                    break;
                case 3:// lock
					levels_dic[id].largeTk.color = new Color(1, 1,1, 0.8f);
                    levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_Lock");
					levels_dic[id].largeTrans.localScale = new Vector3(0.23f, 0.23f, 1f);
                    break;
            }
        }
        // ReSet has to follow the scale changes above so the recorded baselines match what was
        // just set.
        levels_dic[id].ReSet();
        // For state 0 the spot sprites under spotsPath are dimmed: each child's RGB becomes 0.5
        // and its alpha is kept.
        if (state == 0 && levels_dic[id].spotsPath != null)
        {
            tk2dSprite[] childTk = levels_dic[id].spotsPath.GetComponentsInChildren<tk2dSprite>();
            for (int i = 0; i < childTk.Length; i++)
            {
                childTk[i].color = new Color(0.5f, 0.5f, 0.5f, childTk[i].color.a);
            }
        }
    }

    /// <summary>
    /// Does the same work as AddMainLevel for a non-large point, but does not force colour or
    /// scale, so the scale placed in the scene becomes the baseline.
    /// </summary>
    public void AddBranch(int id, int state)
    {
        if (isEditor)
        {
            return;
        }
        if (!levels_dic.ContainsKey(id))
        {
            UniLog.LogError("error while add point to the earth, doesn't contain branch :" + id + ", let game designer fix it.");
            return;
        }
        levels_dic[id].transform.localScale = Vector3.one;

        switch (state)
        {
            case 0:// complete and lock
            	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_CompleteLock");
                break;
            case 1:// new
            	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_New");
                break;
            case 2:// complete and occupy
            	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_Occupied");
                break;
            case 3:// lock
            	levels_dic[id].largeTk.SetSprite("UI_3D_Earth_Branch_Lock");
                break;
        }
        levels_dic[id].ReSet();
        if (state == 0 && levels_dic[id].spotsPath != null)
        {
            tk2dSprite[] childTk = levels_dic[id].spotsPath.GetComponentsInChildren<tk2dSprite>();
            for (int i = 0; i < childTk.Length; i++)
            {
                childTk[i].color = new Color(0.5f, 0.5f, 0.5f, childTk[i].color.a);
            }
        }
    }

    /// <summary>
    /// name and level are shown only for state 3, and isNew selects the New sprite only for states
    /// 1, 2 and 3.
    /// </summary>
    public void AddInvasion(int id, int state, string name, string level, bool isNew = false)
    {
        if (isEditor)
        {
            return;
        }
        if (!invasion_dic.ContainsKey(id))
        {
            UniLog.LogError("error while add point to the earth, doesn't contain invasion :" + id);
            return;
        }
        // Init leaves non-editor points at zero scale, so any other scale means this id was
        // already added since then; a repeat is logged and ignored.
        if (invasion_dic[id].transform.localScale != Vector3.zero)
        {
            UniLog.LogError("repeat add invasion :" + id);
            return;
        }
        // The texts are hidden and the large collider disabled first; only state 3 shows the texts
        // again.
        invasion_dic[id].transform.localScale = Vector3.one;
        invasion_dic[id].meshName.transform.localScale = Vector3.zero;
        invasion_dic[id].meshLevel.transform.localScale = Vector3.zero;
        invasion_dic[id].meshLevelLarge.transform.localScale = Vector3.zero;
        invasion_dic[id].largeBox.enabled = false;
        // State 0 shows an occupied spot, 1 and 2 a monster invasion, 4 a locked spot, and 3 a
        // user invasion with text; any other value shows the point with its sprites unchanged.
        // Each listed state sets both markers to 0.25, which ReSet records; ReSet also hides the
        // small marker, and UI_3DEarthPoint.Update swaps the two by zoom.
        switch (state)
        {
            case 0:
                invasion_dic[id].largeTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].smallTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_Spot_Occupied");
                invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_Spot_Occupied");
                break;
            case 1:
            case 2:
                invasion_dic[id].largeTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].smallTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                if (isNew)
                {
                    invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_Monster_Invasion_New");
                    invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_Monster_Invasion_New");
                }
                else
                {
                    invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_Monster_Invasion");
                    invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_Monster_Invasion");
                }
                break;
            case 4:
                invasion_dic[id].largeTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].smallTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_Spot_Lock");
                invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_Spot_Lock");
                break;
            case 3:
                invasion_dic[id].meshName.transform.localScale = Vector3.one;
                invasion_dic[id].meshLevel.transform.localScale = Vector3.one;
                invasion_dic[id].meshLevelLarge.transform.localScale = Vector3.one;
                invasion_dic[id].meshName.text = name;
                invasion_dic[id].meshLevel.text = level;
                // meshLevelLarge is made visible but left empty.
                invasion_dic[id].meshLevelLarge.text = string.Empty;
                if (isNew)
                {
                    invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_User_Invasion_Large_New");
                    invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_User_Invasion_Large_New");
                }
                else
                {
                    invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_User_Invasion_Large");
                    invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_User_Invasion_Large");
                }
                invasion_dic[id].largeTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                invasion_dic[id].smallTrans.localScale = new Vector3(0.25f, 0.25f, 1f);
                break;
        }
        invasion_dic[id].ReSet();
    }

    /// <summary>
    /// Type 0 returns a monster invasion, and type 1 a user invasion, to the plain sprite, undoing
    /// the New sprite from AddInvasion. Other types do nothing, and an unknown id throws
    /// KeyNotFoundException because invasion_dic is indexed directly.
    /// </summary>
    public void CancelNew(int id, int type)
    {
        if (type == 0)
        {
            invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_Monster_Invasion");
            invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_Monster_Invasion");
        }
        else if (type == 1)
        {
            invasion_dic[id].largeTk.SetSprite("UI_3D_Earth_User_Invasion_Large");
            invasion_dic[id].smallTk.SetSprite("UI_3D_Earth_User_Invasion_Large");
        }
    }
}
}
