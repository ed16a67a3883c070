/*
 * Keeps an NGUI widget hierarchy inside the screen of the camera that renders its layer. On Start,
 * and whenever Adapte is called, it converts the object's combined widget bounds to screen pixels.
 * For each axis where an edge falls outside the screen, it works out a pixel shift. It then moves
 * the object by adding that shift to its screen position and converting back to world space.
 */
using UnityEngine;

public class UI_SelfAdaption : MonoBehaviour
{
#region param
    /// <summary>
    /// Pixel margin kept between the pushed edge and the screen border.
    /// </summary>
    public float preOffset = 10f;
#endregion

#region function

    void Start()
    {
        Adapte();
    }

    public void Adapte()
    {
        AdapteGameObject(gameObject);
    }

    private void AdapteGameObject(GameObject go)
    {
        if (go.transform)
        {
            Camera UiCamera = NGUITools.FindCameraForLayer(go.layer);
            if (!UiCamera)
            {
                UniLog.Log("can't find UI Cramera by layer");
                return;
            }
            Bounds boUI = NGUIMath.CalculateAbsoluteWidgetBounds(go.transform);
            Vector3 minUI = UiCamera.WorldToScreenPoint(boUI.min);
            Vector3 maxUI = UiCamera.WorldToScreenPoint(boUI.max);
            Vector3 offset = Vector2.zero;
            // x
            if (minUI.x >= 0 && maxUI.x <= UiCamera.pixelWidth)
            {
            }
            else
			{
				// The edge that overflows less is the one aligned, by comparing squared distances.
				// Example: width 800, min.x -50, max.x 200 gives 2500 < 360000, so offset.x = 10 +
				// 50 = 60 and the left edge lands at x = 10.
				offset.x =(Mathf.Pow( minUI.x, 2f ) < Mathf.Pow( (maxUI.x - UiCamera.pixelWidth), 2f)) ? (preOffset - minUI.x) : (UiCamera.pixelWidth - maxUI.x - preOffset);
            }

            // y
            if (minUI.y >= 0 && maxUI.y <= UiCamera.pixelHeight)
            {
            }
            else
            {
				offset.y = Mathf.Pow( minUI.y, 2f ) < Mathf.Pow( (maxUI.y - UiCamera.pixelHeight), 2f ) ? (preOffset - minUI.y) : (UiCamera.pixelHeight - maxUI.y - preOffset);
            }

            if (offset == Vector3.zero)
            {
                return;
            }

            // The shift is applied in screen space, which keeps the depth from WorldToScreenPoint,
            // so the result maps back onto the object's original plane.
            Vector3 posScreen = UiCamera.WorldToScreenPoint(go.transform.position);
            posScreen += offset;

            Vector3 posworldtag = UiCamera.ScreenToWorldPoint(posScreen);
            go.transform.position = posworldtag;
        }
    }

#endregion
}
