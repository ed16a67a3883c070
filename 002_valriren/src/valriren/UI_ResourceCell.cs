/*
 * Fills one resource-cost cell: an icon named from the resource type, a count shown as a duration
 * for time costs and as a number otherwise, and an NGUI color tag that turns the text red when the
 * resource is lacking and is not time.
 */
using UnityEngine;

namespace valriren
{
    public class UI_ResourceCell : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel Count;

        public void Show(bool isShow, ShowResItem resDate, bool isLack)
        {
            if (isShow)
            {
                Icon.spriteName = "res_" + resDate.type.ToString();
                if (resDate.type == ShowResType.Time)
                    Count.text = UtilTime.CostTimeString(resDate.count);
                else
                    Count.text = resDate.count.ToString();
                gameObject.SetActive(isShow);
            }
            else
            {
                gameObject.SetActive(isShow);
            }
            Count.text = ((resDate.type == ShowResType.Time) || !isLack ? "[C7892BFF]" : "[FF0000FF]") + Count.text;
        }
    }
}
