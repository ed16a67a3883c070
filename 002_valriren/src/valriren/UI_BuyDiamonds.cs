using UnityEngine;
using ZenneRex;
using valriren;

namespace valriren
{
	public class UI_BuyDiamonds : MonoBehaviour 
	{
		
		// Use this for initialization
		void Start ()
		{
		}
		
		// Update is called once per frame
		void Update ()
		{
		}
	        
		public void OnBuyDiamonds()
		{
			UniLog.Log("OnBuyDiamonds!!!!!!");
			// Buys one unit of this product id per press.
			IAPinstance.buyProduct("com.zennerex.valriren", 1);
		}
	}
}
