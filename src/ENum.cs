/// <summary>
/// 游戏状态
/// </summary>
public enum EGameState
{
    Running,
    GameOver
}

/// <summary>
/// 题目标签
/// </summary>
public enum EBattleTag
{
    /// <summary>
    /// Numbering starts at 1, so the later tags run 2 to 6 (目标干扰 is 6), and the default value 0
    /// names no tag.
    /// </summary>
    基础 = 1,
    逆向,//目标计数器和步数计数器顺序不同
    双目标,//有两个目标
    颜色,//目标上方出现题目颜色的框,
    不能重复,//每个颜色只会出现一次
    目标干扰,//目标可能会变化
}


/// <summary>
/// 关卡状态
/// </summary>
public enum ELevelState
{
    Passed,
    Current,
    NotPassed
}

//召唤数字颜色
public enum ENumberColor
{
    /// <summary>
    /// Numbering starts at 1, so DefaultColor is 7, and an unset field holds 0, which is no named
    /// colour.
    /// </summary>
    Red = 1,
    Yellow,
    Blue,
    Green,
    Orange,
    Purple,
    DefaultColor
}

public enum EOperatorType
{
    Plus = 1,
    Subtract,
    Multiply,
    Divide,
    Pow
}

/// <summary>
/// 窗口层级
/// </summary>
public enum EWindowType
{
    /// <summary>
    /// The layers sit 1000 apart, from 1000 for Normal up to 5000 for Internet.
    /// </summary>
    Normal = 1000,
    Popup = 2000,
    Tips = 3000,
    Loading = 4000,
    Internet = 5000
}

public enum TimeFormat
{
    /// <summary>
    /// SS takes the value 0, so it is also the value of an unset TimeFormat.
    /// </summary>
    SS,//秒格式（默认格式）
    MM_SS,//分：秒
    HH_MM_SS,//时：分：秒
    DD_HH_MM_SS,//天：时：分：秒
    DD_HH_MM,//天：时：分
    DD_HH,//天：时
    DD,//天
}

/// <summary>
/// 自动弹窗界面
/// </summary>
public enum EAutoPopupWindow
{
    None,
    LoginResult,//登陆
    ArchiveConflictWindow,//存档冲突
    AnnouncementWindow,//公告
    DailySign,//签到
    GradeWindow,//等级
    ActivityWindow,//活动
    OnSaleWindow,//商城促销
    RateUs, //评分
}

/// <summary>
/// 语言类型
/// </summary>
public enum ELanguageType
{
    /// <summary>
    /// MemoryHelper stores the member name ("Zh_cn") and parses it back, so renaming a member loses
    /// the saved choice. Zh_cn is 0, the value of an unset field and the default when nothing is
    /// saved.
    /// </summary>
    Zh_cn,//简体中文
    English,//英文
    Zh_tw,//繁体中文
}

/// <summary>
/// 发行地区
/// </summary>
public enum ECountry
{
    China,//国内
    Overseas,//海外
}

/// <summary>
/// 资源加载方式
/// </summary>
public enum EResourceLoadType
{
    /// <summary>
    /// Resources is 0, so an unset GameManager.ResourceLoadType loads through Resources.
    /// </summary>
    Resources,//Resources加载
    AssetBundle,//AssetBundle加载
}

/// <summary>
/// 声音类型
/// </summary>
public enum EAudioType
{
    Bg,//背景音乐
    Effect,//音效
}

/// <summary>
/// 场景类型
/// </summary>
public enum ESceneType
{
    Launch,//启动场景
    City,//城镇
    Battle,//战斗
}

/// <summary>
/// 透明度动画作用的组件类型
/// </summary>
public enum EAlphaComponentType
{
    Graphic,
    SpriteRenderer,
}

/// <summary>
/// 窗口加载状态
/// </summary>
public enum EWindowLoadState
{
    None,//未加载
    Loading,//加载中
    Loaded,//加载完成
}

/// <summary>
/// Http请求状态
/// </summary>
public enum EHttpRequestState
{
    None,//未发送
    Requesting,//请求中
    Success,//成功
    NoURL,//没有找到协议对应的地址
    TimeOut,//超时
    Failed,//失败
}

/// <summary>
/// Http返回结果
/// </summary>
public enum EHttpResultCode
{
    Success,//服务器返回status为0
    OK,//服务器有返回，但status不为0
    Failed,//返回数据解析失败
}

/// <summary>
/// 界面回退层数
/// </summary>
public static class ECacheViewLevel
{
    /// <summary>
    /// Int constants rather than an enum, so they pass straight to UIBase.ReturnBack(int depth):
    /// Level_1 closes only the top window.
    /// </summary>
    public const int Level_1 = 1;
}
