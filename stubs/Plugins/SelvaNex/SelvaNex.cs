// Stand-in for the SelvaNex platform SDK's C# layer (native calls in the real SDK): a plain local platform. Login gives a local user; purchases and recharges answer unpaid; Facebook, Google and Twitter are not available; views and buttons show nothing.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// Callbacks come, as from the native SDK, in a later frame: the next Update of the "SelvaNexCallback"
/// object. Every billing and recharge call answers unpaid unless <see cref="PurchasesPaid"/> is set
/// (only tests set it).
/// </summary>
public static class SelvaNex
{
    public const int ErrorNotInitialized = 1;
    public const int ErrorNotLoggedIn = 2;
    public const int ErrorNotAvailable = 3;
    public const int ErrorUnpaid = 4;

    private static KNInitConfigure s_Config;
    private static SelvaNexUserInfo s_User;
    private static onLogoutComplete s_OnLogout;
    private static onBindOtherPlatformComplete s_OnBindOtherPlatform;
    private static SelvaNexGameInfoItem s_GameInfo;
    private static readonly List<SelvaNexLocalNotificationItem> s_Notifications = new List<SelvaNexLocalNotificationItem>();
    private static SelvaNexCallback s_Callback;

    /// <summary>
    /// When false (always, outside tests) purchases and recharges answer unpaid.
    /// </summary>
    public static bool PurchasesPaid { get; set; }

    /// <summary>
    /// The game information last submitted.
    /// </summary>
    public static SelvaNexGameInfoItem GameInfo
    {
        get { return s_GameInfo; }
    }

    public static void KNInit(KNInitConfigure config)
    {
        s_Config = config;
    }

    /// <summary>
    /// Logs in a local user whose id is made from the app id and the device id.
    /// </summary>
    public static void KNLogin(int type, onLoginComplete loginComplete, onLogoutComplete logoutComplete, onFacebookFriendInviteData inviteData, onFacebookFriendInviteGift inviteGift)
    {
        if (s_Config == null)
        {
            Answer(() => loginComplete(new SelvaNexError(ErrorNotInitialized, "KNInit was not called"), null));
            return;
        }
        s_OnLogout = logoutComplete;
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(s_Config.AppId + ":" + SystemInfo.deviceUniqueIdentifier));
        SelvaNexUserInfo user = new SelvaNexUserInfo();
        user.UserId = Convert.ToHexString(hash, 0, 8).ToLowerInvariant();
        user.SessionId = Guid.NewGuid().ToString("N");
        s_User = user;
        Answer(() => loginComplete(null, user));
    }

    public static void KNLogout(onLogoutComplete logoutComplete)
    {
        s_User = null;
        onLogoutComplete callback = logoutComplete ?? s_OnLogout;
        if (callback != null)
        {
            Answer(() => callback());
        }
    }

    public static bool KNIsSessionValid()
    {
        return s_User != null;
    }

    public static void KNGetCurrentUser(onGetUserComplete complete)
    {
        SelvaNexUserInfo user = s_User;
        Answer(() => complete(user == null ? new SelvaNexError(ErrorNotLoggedIn, "Not logged in") : null, user));
    }

    /// <summary>
    /// Nothing was ever paid, so the balance is 0.
    /// </summary>
    public static void KNGetBalance(onGetBalanceComplete complete)
    {
        SelvaNexUserInfo user = s_User;
        Answer(() => complete(user == null ? new SelvaNexError(ErrorNotLoggedIn, "Not logged in") : null, user == null ? null : "0"));
    }

    public static void KNSubmitGameInfo(SelvaNexGameInfoItem item)
    {
        s_GameInfo = item;
    }

    public static void KNPurchaseItem(SelvaNexBillingItem item, onPurchaseItemComplete complete)
    {
        string transactionId = PurchasesPaid ? Guid.NewGuid().ToString("N") : null;
        Answer(() => complete(Payment(), transactionId));
    }

    public static void KNDirectRecharge(SelvaNexRechargeItem item, onDirectRechargeComplete complete)
    {
        string thirdOrderId = PurchasesPaid ? item.OrderSerial : null;
        Answer(() => complete(Payment(), thirdOrderId));
    }

    public static void KNBindFacebook(onBindFacebookComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNBindGooglePlus(onBindGooglePlusComplete complete)
    {
        Answer(() => complete(NotAvailable("Google+")));
    }

    public static void KNBindTwitter(onBindTwitterComplete complete)
    {
        Answer(() => complete(NotAvailable("Twitter")));
    }

    /// <summary>
    /// The three set the callback for binds started from the platform's own views, which never open here.
    /// </summary>
    public static void KNBindFacebookCallback(onBindFacebookCallbackComplete complete)
    {
    }

    public static void KNBindTwitterCallback(onBindTwitterCallbackComplete complete)
    {
    }

    public static void KNBindGooglePlusCallback(onBindGooglePlusCallbackComplete complete)
    {
    }

    public static void KNBindOtherPlatformDel(onBindOtherPlatformComplete complete)
    {
        s_OnBindOtherPlatform = complete;
    }

    /// <summary>
    /// No other platform is available; the callback set with KNBindOtherPlatformDel is told so.
    /// </summary>
    public static void KNBindOtherPlatform()
    {
        onBindOtherPlatformComplete callback = s_OnBindOtherPlatform;
        if (callback != null)
        {
            Answer(() => callback(NotAvailable("Binding"), SelvaNex_BIND_PLATFORM.SelvaNex_BIND_PLATFORM_FACEBOOK));
        }
    }

    public static bool KNIsFacebookLogined()
    {
        return false;
    }

    public static bool IsGooglePlusLogined()
    {
        return false;
    }

    public static bool KNIsAmazonMarket()
    {
        return false;
    }

    public static bool KNIsGooglePlayMarket()
    {
        return false;
    }

    public static void KNFacebookShare(KNFacebookShareItem item, onFacebookShareComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookSharePhotos(KNFacebookSharePhotoItem item, onFacebookSharePhotoComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookShareLink(KNFacebookShareLinkItem item, onFacebookShareLinkComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookShareVideo(KNFacebookShareVideoItem item, onFacebookShareVideoComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookFriendInvite(KNFacebookFriendInviteItem item, onFacebookFriendInviteComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookAppInvite(KNFacebookAppInviteItem item, onFacebookAppInviteComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    public static void KNFacebookGetFriendList(KNFacebookGetFriendListItem item, onFacebookGetFriendListComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook"), null));
    }

    public static void KNFacebookAuthFriendList(onFacebookGetAuthFriendsListComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook"), null));
    }

    public static void KNFacebookGetRequestList(onFacebookGetRequestListComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook"), null));
    }

    public static void KNFacebookGetRequestDetail(string requestId, onFacebookGetRequestDetailComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook"), null));
    }

    public static void KNFacebookDeleteRequest(string requestId, onFacebookDeleteRequestComplete complete)
    {
        Answer(() => complete(NotAvailable("Facebook")));
    }

    /// <summary>
    /// Without Facebook no id maps to a platform account: the answer is {"ids":[]}.
    /// </summary>
    public static void KNFindKick9IdsFromFacebookIds(KNKick9IDsFromFacebookIDsItem item, onGetKickIdsFromFacebookIdsComplete complete)
    {
        Answer(() => complete("{\"ids\":[]}"));
    }

    public static void KNGoogleGameServiceSignIn(onGoogleGameServiceSignInComplete complete)
    {
        Answer(() => complete(NotAvailable("Google Play Games")));
    }

    public static void KNGoogleGameServiceAchievementUnlock(string achievementId)
    {
    }

    public static void KNGoogleGameServiceAchievementDisplay()
    {
    }

    /// <summary>
    /// Notifications are kept (there is no device to show them) until KNCancelAllLocalNotification.
    /// </summary>
    public static void KNSetLocalNotification(SelvaNexLocalNotificationItem item, onLocalNotificationNotify notify)
    {
        s_Notifications.Add(item);
    }

    public static void KNCancelAllLocalNotification()
    {
        s_Notifications.Clear();
    }

    /// <summary>
    /// No message ever arrives, so the two callbacks are not called.
    /// </summary>
    public static void KNSetCustomerServiceMessageDel(onReceiveCustomerServiceMessageComplete complete)
    {
    }

    public static void KNSetSystemMessageDel(onReceiveSystemMessageComplete complete)
    {
    }

    public static void KNEnterUserProfile()
    {
    }

    public static void KNEnterPlatformCenter(SelvaNexCenterType type)
    {
    }

    public static void KNLaunchForumDetailPage(string url)
    {
    }

    public static void KNShowCustomerServiceView()
    {
    }

    public static void KNShowFeedbackView()
    {
    }

    public static void KNShowSystemMessageView()
    {
    }

    public static void KNShowMenuButton()
    {
    }

    public static void KNHideMenuButton()
    {
    }

    public static void KNShowXPromotion(SelvaNexXPromotionPosition position)
    {
    }

    public static void KNHideXPromotion()
    {
    }

    public static void KNFacebookCreateLikeButton(int x, int y, int width, int height, string objectId)
    {
    }

    public static void KNFacebookHideLikeButton()
    {
    }

    private static SelvaNexError Payment()
    {
        return PurchasesPaid ? null : new SelvaNexError(ErrorUnpaid, "The payment was not made");
    }

    private static SelvaNexError NotAvailable(string service)
    {
        return new SelvaNexError(ErrorNotAvailable, service + " is not available");
    }

    private static void Answer(Action callback)
    {
        if (s_Callback == null)
        {
            GameObject go = new GameObject("SelvaNexCallback");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Callback = go.AddComponent<SelvaNexCallback>();
        }
        s_Callback.Enqueue(callback);
    }
}

/// <summary>
/// Runs the SDK's answers in the frame after the call.
/// </summary>
public class SelvaNexCallback : MonoBehaviour
{
    private readonly Queue<Action> m_Answers = new Queue<Action>();

    internal void Enqueue(Action answer)
    {
        m_Answers.Enqueue(answer);
    }

    private void Update()
    {
        int count = m_Answers.Count;
        for (int i = 0; i < count; i++)
        {
            m_Answers.Dequeue()();
        }
    }
}
