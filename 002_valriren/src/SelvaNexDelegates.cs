/// <summary>
/// Declares the callback signatures for an SDK's asynchronous results: account binding, Facebook
/// sharing, invites and friend lists, login and logout, purchases, recharge, balance and message
/// counts. Most take a SelvaNexError first, followed by a payload such as user info, a transaction
/// id or JSON data. A few carry only a string or a count, and two take no arguments at all.
/// </summary>
public delegate void onBindFacebookCallbackComplete(SelvaNexError error);
public delegate void onBindFacebookComplete(SelvaNexError error);
public delegate void onBindGooglePlusCallbackComplete(SelvaNexError error);
public delegate void onBindGooglePlusComplete(SelvaNexError error);
/// <summary>
/// Unlike the bind callbacks for single networks, this one also reports which platform was bound,
/// through its SelvaNex_BIND_PLATFORM argument.
/// </summary>
public delegate void onBindOtherPlatformComplete(SelvaNexError error, SelvaNex_BIND_PLATFORM sns);
public delegate void onBindTwitterCallbackComplete(SelvaNexError error);
public delegate void onBindTwitterComplete(SelvaNexError error);
public delegate void onDirectRechargeComplete(SelvaNexError error, string thirdOrderId);
public delegate void onFacebookAppInviteComplete(SelvaNexError error);
public delegate void onFacebookDeleteRequestComplete(SelvaNexError error);
public delegate void onFacebookFriendInviteComplete(SelvaNexError error);
/// <summary>
/// Takes only a raw data string, with no error argument.
/// </summary>
public delegate void onFacebookFriendInviteData(string data);
public delegate void onFacebookFriendInviteGift(string objectid);
public delegate void onFacebookGetAuthFriendsListComplete(SelvaNexError error, SelvaNexFacebookGetFriendListInfo getFriendListInfo);
public delegate void onFacebookGetFriendListComplete(SelvaNexError error, SelvaNexFacebookGetFriendListInfo getFriendListInfo);
public delegate void onFacebookGetRequestDetailComplete(SelvaNexError error, SelvaNexFacebookRequestItem item);
/// <summary>
/// Hands back the request list as untyped LitJson data rather than as a typed item, unlike the
/// detail callback above it.
/// </summary>
public delegate void onFacebookGetRequestListComplete(SelvaNexError error, LitJson.JsonData data);
public delegate void onFacebookShareComplete(SelvaNexError error);
public delegate void onFacebookShareLinkComplete(SelvaNexError error);
public delegate void onFacebookSharePhotoComplete(SelvaNexError error);
public delegate void onFacebookShareVideoComplete(SelvaNexError error);
public delegate void onGameComplete();
public delegate void onGetBalanceComplete(SelvaNexError error, string balance);
public delegate void onGetKickIdsFromFacebookIdsComplete(string data);
public delegate void onGetUserComplete(SelvaNexError error, SelvaNexUserInfo userInfo);
public delegate void onGoogleGameServiceSignInComplete(SelvaNexError error);
public delegate void onLocalNotificationNotify(LitJson.JsonData callbackArray);
public delegate void onLoginComplete(SelvaNexError error, SelvaNexUserInfo userInfo);
public delegate void onLogoutComplete();
public delegate void onPurchaseItemComplete(SelvaNexError error, string transactionId);
/// <summary>
/// Takes only a count, with no error argument.
/// </summary>
public delegate void onReceiveCustomerServiceMessageComplete(int count);
public delegate void onReceiveSystemMessageComplete(int count);
