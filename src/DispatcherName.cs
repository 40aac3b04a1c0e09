/// <summary>
/// Holds the string keys for game events as compile-time constants, grouped by region: battle and
/// resource changes, core services, tasks, props, windows and platform callbacks, shop, login,
/// sign-in, ads and activities, VIP, auto popups and piece swapping. The string value is the key,
/// not the member name. A sender and a listener agree only when both use the same constant or
/// exactly the same text. Every value here is different, which keeps each event distinct, so a new
/// entry needs a value that no other entry uses.
/// </summary>
public static class DispatcherName
{
    #region GameCenter

    public const string CREATE_NEW_USER_DATA = "CREATE_NEW_USER_DATA";
    public const string BATTLE_SUCCESS = "BATTLE_SUCCESS";
    public const string MISSION_COMPLETE = "MISSION_COMPLETE";
    public const string PASS_LEVEL = "PASS_LEVEL";
    public const string PASS_NEW_LEVEL = "PASS_NEW_LEVEL";
    public const string SWITCH_TO_TARGET_CHAPTER = "SWITCH_TO_TARGET_CHAPTER";
    public const string BATTLE_SCORE_UPDATE = "BATTLE_SCORE_UPDATE";
    public const string BATTLE_MISSION_UPDATE = "BATTLE_MISSION_UPDATE";

    /// <summary>
    /// The single mission and single collection keys have values separate from
    /// BATTLE_MISSION_UPDATE above, so each is its own event key.
    /// </summary>
    public const string BATTLE_SINGLE_MISSION_UPDATE = "BATTLE_SINGLE_MISSION_UPDATE";
    public const string BATTLE_SINGLE_COLLECTION_UPDATE = "BATTLE_SINGLE_COLLECTION_UPDATE";
    public const string BATTLE_COLLECTION_RESET = "BATTLE_COLLECTION_RESET";

    public const string BATTLE_STEP_UPDATE = "BATTLE_STEP_UPDATE";

    public const string BUY_PROP_COMPLETE = "BUY_PROP_COMPLETE";

    public const string GOLD_CHANGE = "GOLD_CHANGE";
    /// <summary>
    /// The value is ENERGE_CHANGY, not the member name, so any code that compares against literal
    /// text must use that exact spelling; using the constant carries it automatically.
    /// </summary>
    public const string ENERGE_CHANGE = "ENERGE_CHANGY";

    /// <summary>
    /// Start and end are two separate keys, one for each edge of the infinite-energy period.
    /// </summary>
    public const string INFINITE_ENERGE_START = "INFINITE_ENERGE_START";
    public const string INFINITE_ENERGE_END = "INFINITE_ENERGE_END";
    public const string ENERGY_OVERSTEP = "ENERGY_OVERSTEP";
    #endregion

    #region 核心
    public const string GET_ROUTER_CALLBACK = "GET_ROUTER_CALLBACK";
    public const string BUNDLE_UPDATE_CHECK = "BUNDLE_UPDATE_CHECK";
    public const string REFRESH_WINDOW = "REFRESH_WINDOW";

    public const string GET_AWARD = "GET_AWARD";

    public const string SET_USERID = "SET_USERID";

    public const string GET_EMAIL_CALLBACK = "GET_EMAIL_CALLBACK";
    public const string OPEN_EMAIL_CALLBACK = "OPEN_EMAIL_CALLBACK";

    public const string POPUP_ANNOUNCEMENT_COMPLETE = "POPUP_ANNOUNCEMENT_COMPLETE";

    public const string EMAIL_DELETE = "EMAIL_DELETE";
    /// <summary>
    /// The value begins with START_ rather than STAR_, so a text match must use
    /// START_AWARD_ID_CHANGE.
    /// </summary>
    public const string STAR_AWARD_ID_CHANGE = "START_AWARD_ID_CHANGE";

    public const string RESTART_GAME = "RESTART_GAME";
    public const string ITEM_COUNT_CHANGED = "ITEM_COUNT_CHANGED";
    #endregion

    #region 任务系统
    public const string TASK_REFRESH_AND_CREATE_NEW = "TASK_REFRESH_AND_CREATE_NEW";
    public const string TASK_STATUS_UPDATED = "TASK_STATUS_UPDATED";
    public const string TASK_TARGET_COUNT_UPDATED = "TASK_TARGET_COUNT_UPDATED";
    public const string NEW_DAY_START = "NEW_DAY_START";
    #endregion

    #region 道具相关
    public const string RESET_PROP_STATE = "RESET_PROP_STATE";
    #endregion

    #region 窗口
    public const string CLOSE_LOADING_WINDOW = "CLOSE_LOADING_WINDOW";
    /// <summary>
    /// Unlike the other callback keys in this region, the value has no SDK_ prefix.
    /// </summary>
    public const string SDK_CALL_BACK_INIT = "CALL_BACK_INIT";
    public const string SDK_CALL_BACK_LOGIN = "SDK_CALL_BACK_LOGIN";
    public const string SDK_CALL_BACK_LOGIN_SDK = "SDK_CALL_BACK_LOGIN_SDK";
    public const string SDK_CALL_BACK_REGISTER ="SDK_CALL_BACK_REGISTER";
    public const string SDK_CALL_BACK_PAY = "SDK_CALL_BACK_PAY";
    public const string SDK_CALL_BACK_LOG_OUT = "SDK_CALL_BACK_LOG_OUT";
    public const string SDK_CALL_BACK_QUIT_GAME = "SDK_CALL_BACK_QUIT_GAME";
    public const string LOG_OUT_SOCIAL = "LOG_OUT_SOCIAL";
    #endregion

    #region 商城
    public const string GET_SHOP_INFO = "GET_SHOP_INFO";
    public const string GET_APPLE_PRODUCT_INFO = "GET_APPLE_PRODUCT_INFO";
    public const string GET_SHOP_FREE_CLIAM = "GET_SHOP_FREE_CLIAM";
    public const string GET_SHOP_G_ORDER_ID = "GET_SHOP_G_ORDER_ID";
    public const string GET_APPLE_PAY_CALL_BACK = "GET_APPLE_PAY_CALL_BACK";
    public const string GET_SHOP_ORDER_VERIFY = "GET_SHOP_ORDER_VERIFY";
    public const string GET_SHOP_ORDER_REPLACEMENT = "GET_SHOP_ORDER_REPLACEMENT";

    #endregion

    #region 登陆
    /// <summary>
    /// Conflict, success and resolved are three separate login keys, and none shares a value with
    /// another.
    /// </summary>
    public const string LOGIN_ARCHIVE_CONFLICT = "LOGIN_ARCHIVE_CONFLICT";
    public const string LOGIN_SUCCESS = "LOGIN_SUCCESS";
    public const string ARCHIVE_CONFLICT_RESOLVED = "ARCHIVE_CONFLICT_RESOLVED";
    #endregion

    #region 签到
    public const string DAILY_SIGN_INFO = "DAILY_SIGN_INFO";
    public const string DAILY_SIGN_AWARD = "DAILY_SIGN_AWARD";
    /// <summary>
    /// REQUEST_TIME_OUT sits in the sign-in region, although its name does not mention sign-in.
    /// </summary>
    public const string REQUEST_TIME_OUT = "REQUEST_TIME_OUT";
    #endregion

    #region 活动
    public const string LEVEL_DETAIL_ADVERTISING_COMPLETE = "LEVEL_DETAIL_ADVERTISING_COMPLETE";
    public const string ADVERTISING_2_BATTLE = "ADVERTISING_2_BATTLE";
    public const string INTERSTITIAL_OVER = "INTERSTITIAL_OVER";
    public const string ENERGY_ADS_COLD_COMPLETE = "ENERGY_ADS_COLD_COMPLETE";
    public const string GOLD_ADS_COLD_COMPLETE = "GOLD_ADS_COLD_COMPLETE";

    public const string GET_ACTIVITY_LIST = "GET_ACTIVITY_LIST";
    public const string GET_ADS_AWARD = "GET_ADS_AWARD";

    public const string DELETE_TURNPLATE = "DELETE_TURNPLATE";
    public const string GET_TURNPLATE_INFO ="GET_TURNPLATE_INFO";
    public const string GET_TURNPLATE_AWARD ="GET_TURNPLATE_AWARD";






    #endregion

    /// <summary>
    /// These three match keys sit outside any region, as do RETRY_GAME and START_NEXT at the end of
    /// the class.
    /// </summary>
    public const string SINGLE_MATCH_START = "SINGLE_MATCH_START";
    public const string SINGLE_MATCH_COMPLETE = "SINGLE_MATCH_COMPLETE";
    public const string MATCH_GUIDE_COMPLETE = "MATCH_GUIDE_COMPLETE";

    #region 付费战令
    public const string VIP_SUBSCRIBE_PURCHASE_COMPLETE = "VIP_SUBSCRIBE_PURCHASE_COMPLETE";
    #endregion

    #region 奖励领取
    public const string VIP_AWARD_CLAIMED = "VIP_AWARD_CLAIMED";
    #endregion
    #region 自动弹窗
    /// <summary>
    /// A single key marks the point when every automatic popup has finished, rather than one key
    /// per window.
    /// </summary>
    public const string AUTO_POPUP_WINDOW_ALL_COMPLETE = "AUTO_POPUP_WINDOW_ALL_COMPLETE";
    #endregion

    #region 消消消
    public const string TRY_SWAP_PIECE_SUCCESS = "TRY_SWAP_PIECE_SUCCESS";
    public const string STOP_DROP_PIECES_TWEEN = "STOP_DROP_PIECES_TWEEN";

    #endregion

    /// <summary>
    /// Like the match keys above, these two belong to no region.
    /// </summary>
    public const string RETRY_GAME = "RETRY_GAME";
    public const string START_NEXT = "START_NEXT";
}
