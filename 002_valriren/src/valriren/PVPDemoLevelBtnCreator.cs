/*
 * Builds a column of level buttons under btnRootObj on Start, after first destroying the root's
 * existing children. Each row object covers colCount entries of levels. A one-column layout clones
 * btnPrefab once per level. A two-column layout clones mutilBtnPrefab and uses its child objects
 * as the per-level buttons. SetBtnParam then writes each level name into that button's
 * UI_DemoEnterLevel and UILabel.
 */
using UnityEngine;

namespace valriren{
public class PVPDemoLevelBtnCreator : MonoBehaviour
{
    public GameObject btnPrefab;
    public GameObject mutilBtnPrefab;
    public GameObject btnRootObj;
    public string[] levels = null;
    /// <summary>
    /// Only 1 and 2 produce buttons; with the default of 3, CreatePvpDemoLevelBtn returns without
    /// doing anything.
    /// </summary>
    public int colCount = 3;
    public Vector2 btnSize = new Vector2(300, 120);

	// Use this for initialization
	void Start ()
    {
        CreatePvpDemoLevelBtn();
	}
	
	// Update is called once per frame
	void Update ()
    {

    }

    public void CreatePvpDemoLevelBtn()
    {
        GameObject createObj = null;
        if ( colCount == 1 )
        {
            if ( btnPrefab == null || btnRootObj == null )
            {
                return;
            }
            createObj = btnPrefab;
        }
        else if( colCount == 2 )
        {
            if ( mutilBtnPrefab == null || btnRootObj == null )
            {
                return;
            }
            createObj = mutilBtnPrefab;
        }
        else
        {
            return;
        }
        if ( levels == null || levels.Length == 0 )
        {
            return;
        } 
        DeleteAllChildObject(btnRootObj);
        int levelCount = levels.Length;        
        int rowCount = levelCount / colCount;
        Vector3 rootPosition = btnRootObj.transform.position;
        // Starts from the root's world position, shifted left by half the column span and up by
        // half the row span.
        Vector3 startPosition = rootPosition + new Vector3(btnSize.x*(colCount-1) *-0.5f, btnSize.y*(rowCount-1) *0.5f, 0.0f);
        // 当前按钮上 有n个子按钮
        GameObject[] subBtnVec = new GameObject[colCount];
        int btnIndex = 0;
        int btnNum = 0;
        for (int i = 0; i < levelCount; i += colCount)
        {
            if ( i >= levelCount )
            {
                break;
            }            
            // Each row sits one btnSize.y below the previous one, and half a button width is added
            // to x.
            Vector3 btnPos = startPosition + new Vector3(btnSize.x * 0.5f, -btnNum * btnSize.y, 0.0f);            
            GameObject btnObj = GameObject.Instantiate(createObj) as GameObject;
            btnObj.transform.parent = btnRootObj.transform;
            btnObj.transform.localScale = createObj.transform.localScale;
            btnObj.transform.localPosition = btnPos;
            btnObj.name = "Item" + btnNum.ToString();
            btnObj.SetActive(true);
            if (colCount == 1)
            {
                subBtnVec[0] = btnObj;
            }
            else
            {
                // Maps child j of the row object to level i + j. In a partial last row, the first
                // unused child is hidden and the scan stops; for example, with 5 levels and 2
                // columns, the row at i = 4 hides child 1.
                for ( int j = 0; j < colCount; j++ )
                {
                    if (i + j >= levelCount)
                    {
                        btnObj.transform.GetChild(j).gameObject.SetActive(false);
                        break;
                    }
                    subBtnVec[j] = btnObj.transform.GetChild(j).gameObject;
                }
            }

            // Names and configures every filled slot of this row; btnIndex is reset to 0 after the
            // loop so the next row starts at its first slot.
            for (; btnIndex < colCount; ++btnIndex)
            {                
                if (i + btnIndex >= levelCount)
                {
                    break;
                }
                int levelIndex = i + btnIndex;
                subBtnVec[btnIndex].name = "Btn_" + levels[levelIndex];
                SetBtnParam(subBtnVec[btnIndex], levels[levelIndex]);                
            }
            btnIndex = 0;
            btnNum++;
        }
    }

    protected void DeleteAllChildObject(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        // Passing false collects only active objects, including go itself, which the loop skips.
        Transform[] trans = go.GetComponentsInChildren<Transform>(false);
        foreach (var tr in trans)
        {
            if (tr != null && tr != go.transform)
            {
                // Destroy is deferred to the end of the frame, so the old children still exist
                // while the new rows are built.
                GameObject.Destroy(tr.gameObject);
            }
        }
    }

    protected void SetBtnParam(GameObject go, string levelName)
    {
        if (go == null || string.IsNullOrEmpty(levelName))
        {
            return;
        }

        // Activated before the searches below, which only find components on active objects.
        go.SetActive(true);
        UI_DemoEnterLevel ui_down = go.GetComponentInChildren(typeof(UI_DemoEnterLevel)) as UI_DemoEnterLevel;
        if (ui_down)
        {
            ui_down.m_levelname = levelName;
        }
        UILabel label = go.GetComponentInChildren<UILabel>();
        if (label)
        {
            label.text = levelName;
        }
    }

}

}
