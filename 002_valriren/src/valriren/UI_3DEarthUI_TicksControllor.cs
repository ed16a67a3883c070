/*
 * Animates a decorative dial of ticks, rings, squares and triangles and writes angle readouts into
 * Text labels. Init, run from Awake, picks a random spin direction and adds a random z turn to
 * each coordinate-system object. It also picks one square and one triangle to drive, gives the
 * rest random rotations and keeps them in parallel lists. Update sets the ticks, rings and driven
 * pair to angles computed from Time.time, turns every other square and triangle a little each
 * frame, and refreshes the labels. Index-based loops over the triangles require squares,
 * degNumbers and coordinateSystems to be at least as long.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace valriren
{
    public class UI_3DEarthUI_TicksControllor : MonoBehaviour
    {
        public GameObject ticks;
        public GameObject Cycle_gray_all;
        public GameObject Cycle_blue_all;
        public GameObject Cycle_red_all;
        public GameObject[] squares = new GameObject[4];
        public GameObject[] triangles = new GameObject[4];
        public GameObject[] degNumbers = new GameObject[4];
        public GameObject[] coordinateSystems = new GameObject[4];

        private int getTriangleNum;
        private int getSquareNum;
        private List<GameObject> getOtherSquares;
        private List<GameObject> getOtherTriangles;
        private List<GameObject> getOtherDegNumbers;
        private bool isClockwise;

        void Awake()
        {
            Init();
        }

        void Start()
        {

        }

        void Update()
        {
            // These angles are absolute functions of Time.time, not increments: ticks turn 5
            // degrees per second and rings 30, with every sign flipped when isClockwise is false.
            if (isClockwise)
            {
                ticks.transform.rotation = Quaternion.AngleAxis(-Time.time * 5, Vector3.forward);
                Cycle_gray_all.transform.rotation = Quaternion.AngleAxis(Time.time * 30, Vector3.forward);
                Cycle_blue_all.transform.rotation = Quaternion.AngleAxis(-Time.time * 30, Vector3.forward);
                Cycle_red_all.transform.rotation = Quaternion.AngleAxis(Time.time * 30, Vector3.forward);

                // The driven pair swings between -360 and 360 degrees along a sine with period
                // 2π/0.1, about 63 seconds.
                squares[getSquareNum].transform.rotation = Quaternion.AngleAxis(-Mathf.Sin(Time.time * 0.1f) * 360, Vector3.forward);
                triangles[getTriangleNum].transform.rotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.1f) * 360, Vector3.forward);
                // Each label value is the floor of |360 - z|; a local z of 30 reads 330.
                SetText(degNumbers[getTriangleNum],
                    string.Format("CSYS:[{0},{1}]",
                    Mathf.Floor(Mathf.Abs(360f - triangles[getTriangleNum].transform.localEulerAngles.z)),
                    Mathf.Floor(Mathf.Abs(360f - squares[getTriangleNum].transform.localEulerAngles.z))));
            }
            else
            {
                ticks.transform.rotation = Quaternion.AngleAxis(Time.time * 5, Vector3.forward);
                Cycle_gray_all.transform.rotation = Quaternion.AngleAxis(-Time.time * 30, Vector3.forward);
                Cycle_blue_all.transform.rotation = Quaternion.AngleAxis(Time.time * 30, Vector3.forward);
                Cycle_red_all.transform.rotation = Quaternion.AngleAxis(-Time.time * 30, Vector3.forward);
                squares[getSquareNum].transform.rotation = Quaternion.AngleAxis(Mathf.Sin(Time.time * 0.1f) * 360, Vector3.forward);
                triangles[getTriangleNum].transform.rotation = Quaternion.AngleAxis(Mathf.Sin(-Time.time * 0.1f) * 360, Vector3.forward);
                // In this direction the second value is negated, so a z of 30 reads -330.
                SetText(degNumbers[getTriangleNum],
                    string.Format("CSYS:[{0},{1}]",
                    Mathf.Floor(Mathf.Abs(360f - triangles[getTriangleNum].transform.localEulerAngles.z)),
                    Mathf.Floor(-Mathf.Abs(360f - squares[getTriangleNum].transform.localEulerAngles.z))));
            }

            // Rotate adds to the current rotation each frame, and its vector is built from
            // quaternion components, which lie between -1 and 1, rather than from angles. At 60
            // frames per second, Lerp(-360, 360, 1/60) is -348, and scaled by 0.001 that adds
            // about -0.35 degrees of z before the factor 1.5.
            for (int i = 0; i < getOtherTriangles.Count; i++)
            {
                getOtherSquares[i].transform.Rotate(new Vector3(getOtherSquares[i].transform.rotation.x,
                                                    getOtherSquares[i].transform.rotation.y,
                                                    getOtherSquares[i].transform.rotation.z * Mathf.Sin(Time.time) + Mathf.Lerp(-360,360,Time.deltaTime) * 0.001f
                                                    + squares[getTriangleNum].transform.rotation.z) * 1.5f);
                getOtherTriangles[i].transform.Rotate(new Vector3(getOtherTriangles[i].transform.rotation.x,
                                                    getOtherTriangles[i].transform.rotation.y,
                                                    getOtherTriangles[i].transform.rotation.z * Mathf.Sin(Time.time) + Mathf.Lerp(-360,360,Time.deltaTime) * 0.001f
                                                    + triangles[getTriangleNum].transform.rotation.z) * 1.5f);
                SetText(getOtherDegNumbers[i],
                    string.Format("CSYS:[{0},{1}]",
                                  Mathf.Floor(Mathf.Abs(360f - getOtherTriangles[i].transform.localEulerAngles.z)),
                                  Mathf.Floor(Mathf.Abs(360f - squares[getTriangleNum].transform.localEulerAngles.z))));
            }
        }

        public void Init()
        {
            // The int overload of Random.Range excludes its maximum, so this gives -1 or 0 with
            // equal chance; 0 selects the clockwise direction.
            int wisdomCount = (int)Mathf.Floor(Random.Range(-1, 1));
            if (wisdomCount >= 0)
            {
                isClockwise = true;
            }
            else
            {
                isClockwise = false;
            }

            getOtherSquares = new List<GameObject>();
            getOtherTriangles = new List<GameObject>();
            getOtherDegNumbers = new List<GameObject>();
            if(getOtherSquares != null)
            {
                getOtherSquares.Clear();
            }
            if(getOtherTriangles != null)
            {
                getOtherTriangles.Clear();
            }
            if (getOtherDegNumbers != null)
            {
                getOtherDegNumbers.Clear();
            }

            // 添加GameObject（三角）
            for(int i = 0; i < triangles.Length; i++)
            {
                // Each list starts with every element and loses the driven ones below.
                getOtherTriangles.Add(triangles[i]);
                getOtherSquares.Add(squares[i]);

                // 设置随机坐标系的方向
                coordinateSystems[i].transform.eulerAngles = new Vector3(0, 0,
                                                             Random.Range(-360f, 360f)) +
                                                             coordinateSystems[i].transform.eulerAngles;
            }
            for (int i = 0; i < degNumbers.Length; i++)
            {
                getOtherDegNumbers.Add(degNumbers[i]);
            }

            // 随机三角和方块
            getSquareNum = Random.Range(0, squares.Length);
            // The square and the triangle are drawn independently, so the driven pair need not
            // share an index.
            getTriangleNum = Random.Range(0, triangles.Length);
            triangles[getTriangleNum].transform.rotation = Quaternion.AngleAxis(Random.Range(-360, 360), Vector3.forward);

            // 随机后的三角和方块显示出坐标角度进行输出，并从列表中移除
            SetText(degNumbers[getTriangleNum],
                string.Format("CSYS:[{0}]",
                Mathf.Floor(Mathf.Abs(360f - triangles[getTriangleNum].transform.localEulerAngles.z))));
            // Each removal uses its own array's index, so afterwards the lists pair squares and
            // triangles by list position rather than by original index. The label list follows the
            // triangle index.
            getOtherSquares.RemoveAt(getSquareNum);
            getOtherTriangles.RemoveAt(getTriangleNum);
            getOtherDegNumbers.RemoveAt(getTriangleNum);

            for (int i = 0; i < getOtherTriangles.Count; i++)
            {
                // The int overload gives whole degrees from 0 to 359.
                getOtherTriangles[i].transform.rotation = Quaternion.AngleAxis(Random.Range(0, 360), Vector3.forward);
                SetText(getOtherDegNumbers[i],
                    string.Format("CSYS:[{0}]",
                    Mathf.Floor(Mathf.Abs(360f - getOtherTriangles[i].transform.localEulerAngles.z))));

                for (int j = 0; j < getOtherSquares.Count; j++)
                {
                    getOtherSquares[j].transform.rotation = Quaternion.AngleAxis(Random.Range(-360, 360), Vector3.forward);
                }
            }
        }

        void SetText(GameObject go, string text)
        {
            // Objects without a UI Text component are left unchanged.
            var txt = go.GetComponent<Text>();
            if (txt != null)
            {
                txt.text = text;
            }
        }
    }
}
