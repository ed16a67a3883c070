// Stand-in for the SelvaNex platform SDK's C# types: the error and user records, the enums and the items that the callers fill in.
using System.Collections;
using LitJson;

public class SelvaNexError
{
    public SelvaNexError(int code, string description)
    {
        Code = code;
        Description = description;
    }

    public int Code { get; private set; }
    public string Description { get; private set; }
}

public class SelvaNexUserInfo
{
    public string UserId;
    public string SessionId;
    public bool IsFacebookBound;
}

public class SelvaNexFacebookGetFriendListInfo
{
    public JsonData Friends;
}

public class SelvaNexFacebookRequestItem
{
    public string Id;
}

public enum SelvaNex_BIND_PLATFORM
{
    SelvaNex_BIND_PLATFORM_FACEBOOK,
    SelvaNex_BIND_PLATFORM_GOOGLEPLUS,
    SelvaNex_BIND_PLATFORM_TWITTER
}

public enum SelvaNex_REGION
{
    SelvaNex_REGION_US
}

public enum SelvaNex_SERVER_TYPE
{
    SelvaNex_PRODUCTION,
    SelvaNex_SANDBOX
}

public enum SelvaNexCenterType
{
    SelvaNexCenterForum
}

public enum SelvaNexXPromotionPosition
{
    SelvaNexXPromotionPositionCenter
}

public class KNInitConfigure
{
    public string AppId;
    public string AppKey;
    public SelvaNex_REGION Region;
    public SelvaNex_SERVER_TYPE ServerType;
}

public class SelvaNexGameInfoItem
{
    public string GameRoleId;
    public string GameRoleName;
    public string GameRoleLevel;
    public string GameServerId;
    public string GameServerName;
}

public class SelvaNexBillingItem
{
    public string OrderSerial;
    public string ProductId;
    public string ProductName;
    public int ProductQuantity;
    public float UnitPrice;
    public string PayDescription;
}

public class SelvaNexRechargeItem
{
    public string OrderSerial;
    public string IabProductId;
}

public class SelvaNexLocalNotificationItem
{
    public string Title;
    public string Message;
    public string BarMessage;
    public int NotifyId;
    /// <summary>
    /// Seconds from now.
    /// </summary>
    public int Interval;
    public string CallbackParams;
}

public class KNFacebookShareItem
{
    public string ApplicationName;
    public string Name;
    public string Caption;
    public string Description;
    public string Link;
    public string Picture;
    public string Place;
    public string Source;
    public bool IsForceWeb;
    public JsonData Paths;
}

public class KNFacebookSharePhotoItem
{
    public ArrayList Photos;
}

public class KNFacebookShareLinkItem
{
    public string ContentDescription;
    public string ContentTitle;
    public string ContentUrl;
    public string ImageUrl;
}

public class KNFacebookShareVideoItem
{
    public string ContentDescription;
    public string ContentTitle;
    public string PriviewPhoto;
    public string VideoUrl;
}

public class KNFacebookFriendInviteItem
{
    public string Title;
    public string Message;
    public string To;
    public string Objectid;
    public string Data;
}

public class KNFacebookAppInviteItem
{
    public string AppLinkUrl;
    public string PreviewImageUrl;
}

public class KNFacebookGetFriendListItem
{
    public string Limit;
    public string Offset;
}

public class KNKick9IDsFromFacebookIDsItem
{
    public JsonData Ids;
}
