/*
 * Guide step that waits for a drag, with no shade. On execute it pans the camera to m_target over
 * 0.5 s and ends the guide 0.8 s later.
 */
using valriren.UI;
using UnityEngine;

namespace valriren.Guide
{
    [AddComponentMenu("Siege/Guide/Camera Move")]
    public class GuideCameraMove : GuideBase
    {
        
        public GameObject m_target;

        #region property
        public override GuideName guideName { get { return GuideName.CameraMove; } }
        public override GuideEventType eventType { get { return GuideEventType.Drag; } }
        public override bool isShowShade { get { return false; } }

        #endregion

        protected override void OnStart()
        {
            base.OnStart();

            UIGuide.Instance.StartGuide(this);
        }
        public override void OnExecute()
        {
            if(CameraController.instance)
            {
                CameraController.instance.MoveTo(m_target.transform.position,0.5f);
            }

            // The 0.8 s delay outlasts the 0.5 s camera move, so the pan finishes before StopGuide
            // destroys this object.
            Invoke("StopGuide", 0.8f);
        }
    }
}
