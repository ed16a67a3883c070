/*
 * Lets a modal popup close on a background tap. Init finds a UI_ModalBg among the children and
 * routes its clicks to HandleOnCancel, which subclasses override. Terminate removes that route.
 */
using UnityEngine;

namespace valriren
{
    public class UI_DB_Modal : MonoBehaviour
    {
        protected UI_ModalBg mModalBg;

        public UI_DB_Modal ()
        {
        }

        protected void Init ()
        {
            mModalBg = GetComponentInChildren<UI_ModalBg> ();
            if (mModalBg) {
                mModalBg.OnClickCallback += HandleOnCancel;
            }
        }

        protected void Terminate ()
        {
            if (mModalBg) {
                mModalBg.OnClickCallback -= HandleOnCancel;
            }
        }

        protected virtual void HandleOnCancel ()
        {
        }
    }
}
