/*
 * Starts in-app purchases and shows or hides a market window. The window is loaded from
 * UI/UIMarket on the first show, kept in a static field and reused. hideMarket is subscribed to
 * the window's exit event, so leaving the market deactivates the window.
 */
using UnityEngine;

namespace valriren
{
    public class IAPinstance:MonoBehaviour
    {
        public string[] ProductIDs;

        static UI_Market marketUI;

        void Start()
        {
            ObjectExtend.DontDestroyOnLoad(gameObject);
        }

        // Update is called once per frame
        void Update()
        {

        }

        void OnDestroy()
        {

        }


        /// <summary>
        /// The purchase result is only logged: the transaction id when error is null, otherwise the
        /// error description.
        /// </summary>
        public static void buyProduct(string ID,int quantity)
        {
            SelvaNexBillingItem item = new SelvaNexBillingItem();
            item.ProductId = ID;
            item.ProductQuantity = quantity;
            SelvaNex.KNPurchaseItem(item, (error, transactionId) =>
                Debug.Log(error == null ? "buyProduct paid " + transactionId : "buyProduct not paid: " + error.Description));
        }

        public static void hideMarket()
        {
            if (marketUI != null)
                marketUI.gameObject.SetActive(false);
        }

        public static void showMarket()
        {
            if (marketUI == null)
            {
                var go1 = AssetsMgr.Load("UI/UIMarket");
                if (go1 == null)
                {
                    Debug.LogError("can not load UI/UIMarket prefab");
                }
                var go = GameObject.Instantiate(go1) as GameObject;
                marketUI = go.GetComponent<UI_Market>();
                // Subscribed only when the window is first created, so repeated shows do not add
                // the handler again.
                UI_Market.OnDLGExit += hideMarket;
            }
            if (marketUI != null)
            {
                marketUI.gameObject.SetActive(true);
                marketUI.SellDiamond(0);
            }

        }

    }
}
