/*
 * Writes debug text to a label through a static entry point; the last instance to wake is the
 * target, and print does nothing when there is none or its label is unset.
 */
using UnityEngine;

public class UI_DEBUGLabel : MonoBehaviour
{
    public UILabel mLabel;
    private static UI_DEBUGLabel mIns;

    private void Awake()
    {
        mIns = this;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static UI_DEBUGLabel instance
    {
        get
        {
            return mIns;
        }
    }
    public static void print(string log)
    {
        if (instance && instance.mLabel)
        {
            instance.mLabel.text = log;
        }
    }
}
