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
