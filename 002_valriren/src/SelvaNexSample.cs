/*
 * Exercises the SelvaNex SDK with fixed sample values. Each public static action builds a request
 * item, calls one SDK method and passes a completion handler defined in this class. Most handlers
 * test whether the SDK error is null, log through Debug.Log and hand a line of text to showResult,
 * which only stores it in the static resultMessage. OnGUI draws that message each frame, so the
 * user sees whichever callback finished last. init configures the SDK against the sandbox server,
 * starts login, registers the message-count handlers and submits sample role info.
 */
using System;
using System.Text;
using System.Collections;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class SelvaNexSample: MonoBehaviour
{
	/// <summary>
	/// Written only by showResult and read by OnGUI; each new message replaces the previous one, so
	/// earlier results are lost.
	/// </summary>
	public static string resultMessage;
	// Use this for initialization
	void Start ()
	{
	}
	/* Update is called once per frame*/
	void Update ()
	{

	}
	/* 登录回调方法 */
	public static void LoginComplete (SelvaNexError error,SelvaNexUserInfo userInfo)
	{
		// On success this chains Google Game Service sign-in, whose result arrives later in
		// GoogleGameServiceSignInComplete; on failure nothing further is started.
		if(error == null)
		{
			
			string userId = userInfo.UserId;

			Debug.Log("unity login callback success " + userId);
			showResult("unity login callback success " + userId);
			//登录成功后，可获得用户id及sessionid;通知覆盖的平台成功接口即可
			SelvaNex.KNGoogleGameServiceSignIn(GoogleGameServiceSignInComplete);
			return;
			
		}
		else{
			showResult("unity logine callback error " + error.Description);
			//登录失败，需通知覆盖的平台失败接口
		}
	}
	/* 充值回调方法 */
	public static void RechargeComplete (SelvaNexError error,String thirdOrderId)
	{
		// The order id from the SDK is only displayed; nothing here stores it or checks it.
		if(error == null)
		{
			Debug.Log("unity RechargeComplete callback success " + thirdOrderId);
			showResult("unity RechargeComplete callback success " + thirdOrderId);

			//充值成功，可以参照customInterface中方法请求平台服务器更新充值结果
		}
		else
		{
			showResult("unity RechargeComplete callback error " + error.Description);

			//充值失败，通知覆盖的平台或web服务器充值失败
		}
	}
	/* 绑定FB成功回调*/
	public static void BindFacebookComplete (SelvaNexError error)
	{
		// Success is only logged; only a failure reaches the on-screen box, so a blank or stale
		// box does not mean the bind failed.
		if(error == null)
		{
			Debug.Log("unity BindFacebookComplete  success ");
		}
		else
		{
			Debug.Log("unity BindFacebookComplete  fail " + error.Description);
			showResult("unity BindFacebookComplete callback error " + error.Description);
		}
	}
	/* 绑定Twitter成功回调*/
	public static void BindTwitterComplete (SelvaNexError error)
	{
		// Same pattern as BindFacebookComplete: success is logged only, failure is also shown on
		// screen.
		if(error == null)
		{
			Debug.Log("unity BindTwitterComplete  success ");
		}
		else
		{
			Debug.Log("unity BindTwitterComplete  fail " + error.Description);
			//绑定twitter失败
            showResult("unity BindTwitterComplete callback error " + error.Description);
		}
	}

	/* 绑定GooglePlus成功回调*/
	public static void BindGooglePlusComplete (SelvaNexError error)
	{
		// Same pattern as the other bind handlers; the error description is both logged and shown.
		if(error == null)
		{
			Debug.Log("unity BindGooglePlusComplete  success ");
		}
		else
		{
			Debug.Log("unity BindGooglePlusComplete  fail " + error.Description);
			//绑定GooglePlus失败
            showResult("unity BindGooglePlusComplete callback error " + error.Description);
		}
	}

	/* 绑定FB授权成功回调*/
	public static void BindFacebookCallbackComplete (SelvaNexError error)
	{
		// Handler for the Callback variant of the Facebook bind, kept separate from
		// BindFacebookComplete so the two flows report under different labels.
		if(error == null)
		{
			Debug.Log("unity BindFacebookCallbackComplete  success ");
			//绑定FB成功
		}
		else
		{
			Debug.Log("unity BindFacebookCallbackComplete  fail " + error.Description);
			//绑定FB失败
            showResult("unity BindFacebookCallbackComplete callback error " + error.Description);
		}
	}

	/* 绑定Twitter授权成功回调*/
	public static void BindTwitterCallbackComplete (SelvaNexError error)
	{
		// Paired with BindTwitterCallback; success is logged only.
		if(error == null)
		{
			Debug.Log("unity BindTwitterCallbackComplete  success ");
			//绑定twitter成功
		}
		else
		{
			Debug.Log("unity BindTwitterCallbackComplete  fail " + error.Description);
			//绑定twitter失败
            showResult("unity BindTwitterCallbackComplete callback error " + error.Description);
		}
	}

	/* 绑定GooglePlus授权成功回调*/
	public static void BindGooglePlusCallbackComplete (SelvaNexError error)
	{
		// Paired with BindGooglePlusCallback; success is logged only.
		if(error == null)
		{
			Debug.Log("unity BindGooglePlusCallbackComplete  success ");
			//绑定GooglePlus成功
		}
		else
		{
			Debug.Log("unity BindGooglePlusCallbackComplete  fail " + error.Description);
			//绑定GooglePlus失败
            showResult("unity BindGooglePlusCallbackComplete callback error " + error.Description);
		}
	}

	/* FB删除好友成功回调*/
	public static void FacebookDeleteRequestComplete (SelvaNexError error)
	{
		// Paired with FacebookDeleteRequestByRequestId; success is logged only.
		if(error == null)
		{
			Debug.Log("unity FacebookDeleteRequestComplete  success ");
		}
		else
		{
			Debug.Log("unity FacebookDeleteRequestComplete  fail " + error.Description);
			//删除facebook请求失败
            showResult("unity FacebookDeleteRequestComplete callback error " + error.Description);
		}
	}
	
	/* 内购回调方法 */
	public static void PuechaseItemComplete (SelvaNexError error,String transactionId)
	{
		// Unlike most handlers, neither branch writes to Debug.Log; both go only to the on-screen
		// box.
		if(error == null)
		{
			showResult("unity PuechaseItemComplete callback success " + transactionId);
			//内购支付成功
		}
		else
		{
			showResult("unity PuechaseItemComplete callback error " + error.Description);
			//内购支付失败
		}
	}
	/* 登出回调方法 */
	public static void LogoutComplete ()
	{
		// Used as the logout handler by both init's KNLogin and Logout, so either path quits the
		// application.
		Application.Quit();
	}
	/* 获取用户信息回调方法 */
	public static void GetUserComplete (SelvaNexError error,SelvaNexUserInfo userInfo)
	{
		// Besides the user id, logs whether the account is bound to Facebook; only the id reaches
		// the screen.
		if(error == null)
		{
			Debug.Log("user id is" + userInfo.UserId);
			Debug.Log("user isFaceBook" + userInfo.IsFacebookBound);
			showResult("unity GetUserComplete callback success " + userInfo.UserId);
		}
		else
		{
		    showResult("unity GetUserComplete callback error " + error.Description);
		}
	}
	/* 获取余额回调方法 */
	public static void GetBalanceComplete (SelvaNexError error,String balance)
	{
		// The balance arrives as a string and is displayed unchanged, with no parsing.
		if(error == null)
		{
			Debug.Log("user balance is " + balance);
			showResult("unity GetBalanceComplete callback success " + balance);
			//获取余额成功，余额信息为返回
		}
		else
		{
			showResult("unity GetBalanceComplete callback error " + error.Description);
		}

	}
	/* 设置本地通知回调方法 */
	public static void LocalNotificationNotify (JsonData data)
	{
		// Expects the callbackparams key that carries the CallbackParams text set in
		// SetLocalNotification; the cast assumes that value is a string.
		string callbackparams = (string)data["callbackparams"];
		showResult("unity LocalNotificationNotifye callback success " + callbackparams);
	}

	public static void GoogleGameServiceSignInComplete(SelvaNexError error)
	{
		if(error == null)
		{
			Debug.Log("google game service sign in success");
			showResult("unity GoogleGameServiceSignInComplete callback success");
		}
		else
		{
            showResult("unity GoogleGameServiceSignInComplete callback error " + error.Description);
		}
	}
	/* 初始化配置以及接口集合 */

	public static void init()
	{
		// Init, login, handler registration and role submission run in this order within one call,
		// so the sample role info is sent right after login starts, not after it completes.
		Debug.Log ("app init start");

		//初始化
		KNInitConfigure config = new KNInitConfigure ();
		config.AppId = "YOUR_APP_ID";
		config.AppKey = "YOUR_APP_KEY";
		config.Region = SelvaNex_REGION.SelvaNex_REGION_US;
		// Sandbox server, whereas PlatformManager.Init uses production with the same region.
		config.ServerType = SelvaNex_SERVER_TYPE.SelvaNex_SANDBOX;
		SelvaNex.KNInit (config);
        // Registers the handlers for login result, logout and incoming Facebook invite data and
        // gifts.
        SelvaNex.KNLogin(0, LoginComplete, LogoutComplete, ReceiveFacebookFriendInviteData, ReceiveFacebookFriendInviteGift);
        // These two register handlers that receive a message count instead of returning a result
        // per request.
        SelvaNex.KNSetCustomerServiceMessageDel(ReceiveCustomerServiceMessageComplete);
        SelvaNex.KNSetSystemMessageDel(ReceiveSystemMessageComplete);
		submitGameInfo ();
		Debug.Log ("app init end");
	}
	/* 直冲 */
	public static void rechargeIab (){
		// The order serial and store product id are fixed sample values; the outcome arrives in
		// RechargeComplete.
		SelvaNexRechargeItem item = new SelvaNexRechargeItem ();
		item.OrderSerial = "V2016011118012937";
		item.IabProductId = "us.dranevan.k3000000022.c3101000001.testpurchased";
		SelvaNex.KNDirectRecharge (item, RechargeComplete);
	}
	/* 绑定FB账号 */
	public static void BindFacebook(){
		SelvaNex.KNBindFacebook(BindFacebookComplete);
	}
	/* 绑定GooglePlus账号 */
	public static void BindGooglePlus(){
		SelvaNex.KNBindGooglePlus(BindGooglePlusComplete);
	}
	/* 绑定twitter账号 */
	public static void BindTwitter(){
		SelvaNex.KNBindTwitter(BindTwitterComplete);
	}
	/* 图片分享到FB */
	public static void FacebookSharePhoto(){
		// A list with one local file path, which the item's Photos field takes as an ArrayList.
		ArrayList photos = new ArrayList();
		photos.Add("/storage/emulated/0/DCIM/share.png");
		KNFacebookSharePhotoItem item = new KNFacebookSharePhotoItem();
		item.Photos = photos;
		SelvaNex.KNFacebookSharePhotos(item, FacebookSharePhotoComplete);
	}
	/* 链接分享到FB */
	public static void FacebookShareLink(){
		// Title, description, target link and preview image are fixed sample values; the result
		// goes to FacebookShareLinkComplete.
		KNFacebookShareLinkItem item = new KNFacebookShareLinkItem();
		item.ContentDescription ="balabala";
		item.ContentTitle = "title...";
		item.ContentUrl = "http://www.baidu.com";
		item.ImageUrl = "http://pic.miercn.com/uploads/allimg/150429/40-15042ZU215.jpg";
		SelvaNex.KNFacebookShareLink(item, FacebookShareLinkComplete);
	}
	/* 视频分享到FB */
	public static void FacebookShareVideo(){
		// The preview image and video are local file paths, not web addresses.
		KNFacebookShareVideoItem item = new KNFacebookShareVideoItem();
		item.ContentDescription ="balabala";
		item.ContentTitle = "title...";
		item.PriviewPhoto= "/storage/emulated/0/DCIM/a.jpg";
		item.VideoUrl = "/storage/emulated/0/DCIM/c.mp4";
		SelvaNex.KNFacebookShareVideo(item, FacebookShareVideoComplete);
	}

	/* 获取facebook邀请列表 */
	public static void FacebookGetRequests(){
		// The list arrives as raw JsonData in FacebookGetRequestListComplete, which logs it whole.
		SelvaNex.KNFacebookGetRequestList(FacebookGetRequestListComplete);
	}
	/* 授权FB账号 */
	public static void BindFacebookCallback(){
		// The three Callback variants call different SDK methods and handlers from BindFacebook,
		// BindTwitter and BindGooglePlus.
		SelvaNex.KNBindFacebookCallback(BindFacebookCallbackComplete);
	}
	/* 授权twitter账号 */
	public static void BindTwitterCallback(){
		SelvaNex.KNBindTwitterCallback(BindTwitterCallbackComplete);
	}
	/* 授权GooglePlus账号 */
	public static void BindGooglePlusCallback(){
		SelvaNex.KNBindGooglePlusCallback(BindGooglePlusCallbackComplete);
	}
	/* 提交游戏信息 */
	public static void submitGameInfo(){
		// Fixed sample role values, all passed as strings even where numeric;
		// PlatformManager.SubmitInformation_K9 fills the same item from live game data.
		SelvaNexGameInfoItem item = new SelvaNexGameInfoItem ();
		item.GameRoleId = "4509";
		item.GameRoleName = "machale";
		item.GameRoleLevel = "33";
		item.GameServerId = "3453";
		item.GameServerName = "server1";
		Debug.Log ("wakaka SelvaNexSample.submitGameInfo()");
		SelvaNex.KNSubmitGameInfo (item);
	}
	/* 购买道具 */
	public static void purchaseItem(){
		// Quantity 10 and unit price 10.0f are both passed to the SDK; no total is computed here.
		SelvaNexBillingItem item = new SelvaNexBillingItem ();
		item.OrderSerial = "09832904234";
		item.ProductId = "2903380";
		item.ProductName = "xuantiejian";
		item.ProductQuantity = 10;
		item.UnitPrice = 10.0f;
		item.PayDescription = "yibaxuantiejian";
		SelvaNex.KNPurchaseItem (item, PuechaseItemComplete);
	}
	/* 获用户信息 */
	public static void getUser(){
		// The result, including the Facebook-bound flag, arrives in GetUserComplete.
		SelvaNex.KNGetCurrentUser (GetUserComplete);
	}
	/* 获取用户余额 */
	public static void getBalance(){
		SelvaNex.KNGetBalance (GetBalanceComplete);
	}
	/* 进入个人中心 */
	public static void enterUserProfile(){
		SelvaNex.KNEnterUserProfile();
	}
	/* 进入论坛 */
	public static void enterForum(){
		// Opens the forum section through the general platform-center entry point.
		SelvaNex.KNEnterPlatformCenter(SelvaNexCenterType.SelvaNexCenterForum);
	}
	/* 打开论坛帖子中的链接 */
	public static void launchForumDetailPage(){
		string url = "http://www.baidu.com";
		SelvaNex.KNLaunchForumDetailPage(url);
	}
	/* 进入充值页面 */
	public static void enterRecharge(){
	}
	/* 退出 */
	public static void Logout(){
		// The outcome goes to LogoutComplete, which quits the application.
		SelvaNex.KNLogout(LogoutComplete);
	}
	/* 输出回调信息 */
	public static void showResult(String message){
        // Only stores the text; it appears on screen on the next OnGUI pass.
        resultMessage = message;
	}
	/* 设置本地通知 */
	public static void SetLocalNotification()
	{
		// NotifyId and Interval are passed to the SDK as given. The CallbackParams text is what
		// LocalNotificationNotify later reads back as callbackparams.
		SelvaNexLocalNotificationItem item = new SelvaNexLocalNotificationItem ();
		item.Title = "title";
		item.Message = "message"; 
		item.BarMessage = "barMessage"; 
		item.NotifyId = 999; 
		item.Interval = 10;
		item.CallbackParams = "It is a callback";
		SelvaNex.KNSetLocalNotification(item, LocalNotificationNotify);
	}
	/* 清除所有本地通知 */
	public static void CancelAllLocalNotification()
	{
		// Takes no id, so it clears every local notification, including the one
		// SetLocalNotification set with NotifyId 999.
		SelvaNex.KNCancelAllLocalNotification();
	}
	/* 打开客户咨询页面 */
	public static void ShowCustomerServiceView()
	{
		SelvaNex.KNShowCustomerServiceView();
	}
	/* 打开反馈页面 */
	public static void ShowFeedbackView()
	{
		SelvaNex.KNShowFeedbackView();
	}
	/* 打开系统消息 */
	public static void ShowSystemMessageView()
	{
		SelvaNex.KNShowSystemMessageView();
	}
	/* 显示菜单按钮 */
	public static void ShowMenuButton()
	{
		SelvaNex.KNShowMenuButton();
	}
	/* 隐藏菜单按钮 */
	public static void HideMenuButton()
	{
		SelvaNex.KNHideMenuButton();
	}
	/* 显示广告位 */
	public static void ShowXPromotion()
	{
		// Shows the promotion at the centre position; HideXPromotion removes it.
		SelvaNex.KNShowXPromotion(SelvaNexXPromotionPosition.SelvaNexXPromotionPositionCenter);
	}
	/* 隐藏广告位 */
	public static void HideXPromotion()
	{
		SelvaNex.KNHideXPromotion();
	}
	/* fb feed 分享 */
	public static void PublicFacebookFeed()
	{
		// Includes a Source video link, which PublicFacebookPhotoFeed leaves unset.
		KNFacebookShareItem item = new KNFacebookShareItem ();
		item.ApplicationName = "Kick9UnitySample";
		item.Name = "title";
		item.Caption = "subtitle";
		item.Description = "description";
		item.Link = "http://www.baidu.com";
		item.Picture = "http://games.example//res/en/img/games/pop_up/nba1.jpg";
		item.Place = "Columbus, OH, United States";
		item.Source = "https://www.youtube.com/watch?v=hklpgPm78gs";
		SelvaNex.KNFacebookShare (item, PublicFacebookFeedComplete);
	}
	/* facebook 邀请好友 */
	public static void InviteFacebookFriends()
	{
		// To and Objectid hold the four-letter text "null", not a null reference, which sets this
		// plain invite apart from SendFacebookGift.
		KNFacebookFriendInviteItem item = new KNFacebookFriendInviteItem ();
		item.Title = "Sample";
		item.Message = "Come to play NBA My Dream";
        item.To = "null";
        item.Objectid = "null";
        item.Data = "data payload";

		SelvaNex.KNFacebookFriendInvite (item, InviteFacebookFriendListComplete);
	}
	/* facebook AppLinks邀请好友 */
	public static void FacebookAppInviteFriends()
	{
		// An app-link invite with its own item type and its own handler,
		// InviteFacebookAppInviteComplete.
		KNFacebookAppInviteItem item = new KNFacebookAppInviteItem ();
		item.AppLinkUrl = "https://fb.me/368562856686367";
		item.PreviewImageUrl = "https://raw.githubusercontent.com/fbsamples/ios-3.x-howtos/master/Images/iossdk_logo.png";
		SelvaNex.KNFacebookAppInvite(item, InviteFacebookAppInviteComplete);
	}
	/* facebook礼物分送好友 */
	public static void SendFacebookGift()
	{
		// Reuses the invite item and KNFacebookFriendInvite, differing only in the values of
		// Objectid, To and Data, so its result also lands in InviteFacebookFriendListComplete.
		KNFacebookFriendInviteItem item = new KNFacebookFriendInviteItem ();
        item.Message = "Come to play NBA My Dream";
        item.Objectid = "602338843212341";
        item.Data ="gift playload";
        item.To = "110556949279554";
        item.Title = "title";
		SelvaNex.KNFacebookFriendInvite (item, InviteFacebookFriendListComplete);
	}
	/* facebook 获取好友列表 */
	public static void FacebookGetFriends()
	{
		// Limit and Offset are strings, here "10" and "0"; the result goes to
		// FacebookGetFriendListComplete.
		KNFacebookGetFriendListItem item = new KNFacebookGetFriendListItem ();
		item.Limit = "10";
		item.Offset = "0";
		SelvaNex.KNFacebookGetFriendList (item, FacebookGetFriendListComplete);
	}
	/* facebook 获取授权好友列表 */
	public static void FacebookAuthFriends()
	{
		// Shares the result type of FacebookGetFriends but reports through its own handler.
		SelvaNex.KNFacebookAuthFriendList(FacebookGetAuthFriendsListComplete);
	}
	/* fb photo feed 分享 */
	public static void PublicFacebookPhotoFeed()
	{
		// Like PublicFacebookFeed but without Source, with IsForceWeb false and with a Paths value
		// holding two local image paths.
		KNFacebookShareItem item = new KNFacebookShareItem ();
		item.ApplicationName = "Kick9UnitySample";
		item.Name = "title";
		item.Caption = "subtitle";
		item.Description = "description";
		item.Link = "http://www.baidu.com";
		item.Picture = "http://games.example//res/en/img/games/pop_up/nba1.jpg";
		item.Place = "Columbus, OH, United States";
		item.IsForceWeb = false;
		
		// Writes the text {"paths":[{"path":"…test1.png"},{"path":"…test2.png"}]} and then parses
		// it back, because Paths takes JsonData rather than a string.
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter(stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName("paths");
		writer.WriteArrayStart();
		writer.WriteObjectStart();
		writer.WritePropertyName("path");
		writer.Write("/sdcard/DCIM/Camera/test1.png");
		writer.WriteObjectEnd();
		writer.WriteObjectStart();
		writer.WritePropertyName("path");
		writer.Write("/sdcard/DCIM/Camera/test2.png");
		writer.WriteObjectEnd();
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		//JSON data
		JsonData itemData = JsonMapper.ToObject(stringBuilder.ToString());
		item.Paths = itemData;
		SelvaNex.KNFacebookShare (item, PublicFacebookFeedComplete);
	}
	/* 解锁google game service 成就 */
	public static void UnlockGoogleGameServiceAchievement()
	{
		// The achievement id is passed through unchanged; no result callback is registered.
		SelvaNex.KNGoogleGameServiceAchievementUnlock("CgkIqKbBvsABEAIQAg");
	}
	/* 展示google game service 成就 */
	public static void DisplayGoogleGameServiceAchievement()
	{
		SelvaNex.KNGoogleGameServiceAchievementDisplay();
	}
	/* facebook id list 获取 kick 帐号id */
	public static void findKick9IdsFromFacebookIds()
	{
		KNKick9IDsFromFacebookIDsItem item = new KNKick9IDsFromFacebookIDsItem ();
		// Builds {"ids":[{"id":"…"},{"id":"…"}]} with two Facebook ids and parses it into JsonData
		// for the item's Ids field.
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter(stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName("ids");
		writer.WriteArrayStart();
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write("12344376435");
		writer.WriteObjectEnd();
		writer.WriteObjectStart();
		writer.WritePropertyName("id");
		writer.Write("3243453535");
		writer.WriteObjectEnd();
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		//JSON data
		JsonData itemData = JsonMapper.ToObject(stringBuilder.ToString());
		item.Ids = itemData;

		SelvaNex.KNFindKick9IdsFromFacebookIds (item, GetKick9IdsFromFacebookIds);
	}

	/// <summary>
	/// Receives the lookup result as one string and displays it unparsed.
	/// </summary>
	public static void GetKick9IdsFromFacebookIds (String data)
	{
		Debug.Log("unity FindKickIdsFromFacebookIds callback success " + data);
		showResult("unity FindKickIdsFromFacebookIds callback success " + data);
	}

    void OnGUI()
    {
        // The box spans the screen width less 2 pixels on each side and is 80 pixels high,
        // starting 100 pixels above the bottom; on a 1080-pixel-high screen it covers y 980 to
        // 1060, leaving 20 pixels below it.
        GUI.Box(new Rect(2, Screen.height - 100, Screen.width - 4, 80), resultMessage);
    }
    /// <summary>
    /// Registered by init through KNSetSystemMessageDel; only the count is received.
    /// </summary>
    public static void ReceiveSystemMessageComplete(int count)
    {
        Debug.Log("unity ReceiveSystemMessageComplete callback success " + count);
        showResult("unity ReceiveSystemMessageComplete callback success " + count);
    }

    /// <summary>
    /// Registered by init through KNSetCustomerServiceMessageDel; only the count is received.
    /// </summary>
    public static void ReceiveCustomerServiceMessageComplete(int count)
    {
        Debug.Log("unity ReceiveCustomerServiceMessageComplete callback success " + count);
        showResult("unity ReceiveCustomerServiceMessageComplete callback success " + count);
    }

    /// <summary>
    /// Registered in init's KNLogin call, so it fires without any request from this class.
    /// </summary>
    public static void ReceiveFacebookFriendInviteData(String data)
    {
        Debug.Log("unity ReceiveFacebookFriendInviteData callback success " + data);
        showResult("unity ReceiveFacebookFriendInviteData callback success "+ data);
    }
    public static void ReceiveFacebookFriendInviteGift(String objectid)
    {
        Debug.Log("unity ReceiveFacebookFriendInviteGift callback success " + objectid);
        showResult("unity ReceiveFacebookFriendInviteGift callback success " + objectid);
    }

	/// <summary>
	/// Shared by PublicFacebookFeed and PublicFacebookPhotoFeed, so the on-screen text does not say
	/// which share finished.
	/// </summary>
	public static void PublicFacebookFeedComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity PublicFacebookFeedComplete callback success ");
			showResult ("unity PublicFacebookFeedComplete callback success ");
		}
		else
		{
			showResult ("unity PublicFacebookFeedComplete callback error "
			+ error.Description);
		}
	}
	/// <summary>
	/// Shared by InviteFacebookFriends and SendFacebookGift; the text reads the same for both.
	/// </summary>
	public static void InviteFacebookFriendListComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity InviteFacebookFriendsComplete callback success ");
			showResult ("unity InviteFacebookFriendsComplete callback success ");
		}
		else
		{
			showResult ("unity InviteFacebookFriendsComplete callback error "
			+ error.Description);
		}
	}
	/// <summary>
	/// Only the log includes the friend data; the screen shows a bare success line.
	/// </summary>
	public static void FacebookGetFriendListComplete (SelvaNexError error,SelvaNexFacebookGetFriendListInfo friendsInfo)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookGetFriendsComplete  success"+friendsInfo.Friends);
			showResult ("unity FacebookGetFriendsComplete  success ");
		}
		else
		{
			showResult ("unity FacebookGetFriendsComplete  error " + error.Description);
		}
	}
	public static void FacebookGetAuthFriendsListComplete (SelvaNexError error,SelvaNexFacebookGetFriendListInfo friendsInfo)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookGetAuthFriendsListComplete  success"+friendsInfo.Friends);
			showResult ("unity FacebookGetAuthFriendsListComplete  success ");
		}
		else
		{
			showResult ("unity FacebookGetAuthFriendsListComplete  error " + error.Description);
		}
	}
	public static void FacebookGetRequestListComplete (SelvaNexError error,JsonData data)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookGetRequestListComplete callback success "+data);
			showResult ("unity FacebookGetRequestListComplete  success ");
		}
		else
		{
			showResult ("unity FacebookGetRequestListComplete  error " + error.Description);
		}
	}
	/// <summary>
	/// Paired with FacebookGetDetailedRequest; only the request Id is logged.
	/// </summary>
	public static void FacebookGetRequestDetailComplete (SelvaNexError error,SelvaNexFacebookRequestItem item)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookGetRequestDetailComplete callback success . item.Id:"+item.Id);
			showResult ("unity FacebookGetRequestDetailComplete  success ");
		}
		else
		{
			showResult ("unity FacebookGetRequestDetailComplete  error " + error.Description);
		}
	}
	/// <summary>
	/// Paired with FacebookAppInviteFriends; on failure the description is both logged and shown.
	/// </summary>
	public static void InviteFacebookAppInviteComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity InviteFacebookAppInviteComplete callback success ");
			showResult ("unity InviteFacebookAppInviteComplete callback success ");
		}
		else
		{
			Debug.Log ("unity InviteFacebookAppInviteComplete callback error " + error.Description);
			showResult ("unity InviteFacebookAppInviteComplete callback error "
			+ error.Description);
		}
	}

	/// <summary>
	/// Paired with FacebookSharePhoto.
	/// </summary>
	public static void FacebookSharePhotoComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookSharePhotoComplete callback success ");
			showResult ("unity FacebookSharePhotoComplete callback success ");
		}
		else
		{
			Debug.Log ("unity FacebookSharePhotoComplete callback error " + error.Description);
			showResult ("unity FacebookSharePhotoComplete callback error "
			+ error.Description);
		}
	}
	/// <summary>
	/// Paired with FacebookShareVideo.
	/// </summary>
	public static void FacebookShareVideoComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookShareVideoComplete callback success ");
			showResult ("unity FacebookShareVideoComplete callback success ");
		}
		else
		{
			Debug.Log ("unity FacebookShareVideoComplete callback error " + error.Description);
			showResult ("unity FacebookShareVideoComplete callback error "
			+ error.Description);
		}
	}
	/// <summary>
	/// Paired with FacebookShareLink.
	/// </summary>
	public static void FacebookShareLinkComplete (SelvaNexError error)
	{
		if (error == null)
		{
			Debug.Log ("unity FacebookShareLinkComplete callback success ");
			showResult ("unity FacebookShareLinkComplete callback success ");
		}
		else
		{
			Debug.Log ("unity FacebookShareLinkComplete callback error " + error.Description);
			showResult ("unity FacebookShareLinkComplete callback error "
			+ error.Description);
		}
	}

	public static void isAmazonMarket(){
		// Appending an empty string turns the boolean into text for logging; nothing is shown on
		// screen.
		Debug.Log(SelvaNex.KNIsAmazonMarket()+"");
	}

	public static void IsGooglePlusLogined(){
		Debug.Log(SelvaNex.IsGooglePlusLogined()+"");
	}

	public static void isGooglePlayMarket(){
		Debug.Log(SelvaNex.KNIsGooglePlayMarket()+"");
	}

	public static void Bind(){
		// Starts binding with no handler of its own; onBind receives a result only if BindDel has
		// registered it.
		SelvaNex.KNBindOtherPlatform();
	}

	public static void BindDel(){
		// Registers onBind as the bind result handler, which Bind does not do itself.
		SelvaNex.KNBindOtherPlatformDel(onBind);
	}

	/// <summary>
	/// Reports the bound platform on success, and the error code with its description on failure;
	/// it logs only and never writes to the screen.
	/// </summary>
	public static void onBind(SelvaNexError error,
		SelvaNex_BIND_PLATFORM sns){
		if (error != null) {
			Debug.Log("onBindCallback "+error.Code + "---" +error.Description);
		} else {
			Debug.Log("bind success"+sns);
		}
	}

	public static void FacebookIsLogined(){
		Debug.Log("facebookIsLogined:"+SelvaNex.KNIsFacebookLogined());
	}

	public static void SessionIsValid(){
		Debug.Log("sessionValid:"+SelvaNex.KNIsSessionValid());
	}

	public static void FacebookGetDetailedRequest(){
		// The same fixed request id is used by FacebookDeleteRequestByRequestId, so detail and
		// delete act on one request.
		string request_id = "1662052780682401_1409938129321190";
		SelvaNex.KNFacebookGetRequestDetail(request_id,FacebookGetRequestDetailComplete);
	}

	public static void FacebookDeleteRequestByRequestId(){
		string request_id = "1662052780682401_1409938129321190";
		SelvaNex.KNFacebookDeleteRequest(request_id,FacebookDeleteRequestComplete);
	}
	public static void FacebookCreateLikeButton(){
		// Position and size are all 100, in whatever units KNFacebookCreateLikeButton uses; the
		// button stays until FacebookHideLikeButton runs.
		int x = 100;
		int y = 100;
		int width = 100;
		int height = 100;
		string objectId = "http://www.baidu.com";
		SelvaNex.KNFacebookCreateLikeButton(x,y,width,height,objectId);
	}
	public static void FacebookHideLikeButton(){
		SelvaNex.KNFacebookHideLikeButton();
	}
}
