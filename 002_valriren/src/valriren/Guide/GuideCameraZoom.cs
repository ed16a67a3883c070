/*
 * Guide step that waits for a pinch, with no shade. On execute it zooms the camera to its maximum
 * and ends the guide 0.3 s later.
 */
using valriren.UI;
using UnityEngine;

namespace valriren.Guide
{
    [AddComponentMenu("Siege/Guide/Camera Zoom")]
    public class GuideCameraZoom : GuideBase
    {
        #region property
        public override GuideName guideName { get { return GuideName.CameraZoom; } }
        public override GuideEventType eventType { get { return GuideEventType.Pinch; } }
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
                CameraController.instance.ZoomMax();
            }

            // StopGuide is invoked by name with a short delay so the zoom can begin before the
            // guide object is destroyed.
            Invoke("StopGuide", 0.3f);
        }
    }
}
