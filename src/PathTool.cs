/*
 * Names and paths of the game's data files. Paths under Application.streamingAssetsPath or
 * persistentDataPath are built on every access, so they follow those values if they change.
 * Names ending in _WWW or _Load are "file://" URLs for UnityWebRequest; the others are plain file
 * paths or Resources names.
 */
using UnityEngine;

/// <summary>
/// 路径工具
/// </summary>
public static class PathTool
{
    #region Resources

    /// <summary>
    /// 资源名到Resources路径的映射表（Resources下）
    /// </summary>
    public static string ResourceMapName => "ResourceMap";

    /// <summary>
    /// 配置表数据（Resources下，不带扩展名）
    /// </summary>
    public static string TableDataPath_Resources_WithoutExtentions => "TableData";

    /// <summary>
    /// 图集所在的Resources目录前缀，后面接图集名字，如"Atlas/common_icon_asset"
    /// </summary>
    public static string SpriteAssetFolderPath_Relative => "Atlas/";

    #endregion

    #region 配置与存档

    /// <summary>
    /// 游戏配置（StreamingAssets下）
    /// </summary>
    public static string GameConfigPath_Load => "file://" + Application.streamingAssetsPath + "/GameConfig.json";

    /// <summary>
    /// 玩家存档
    /// </summary>
    public static string UserDataPath => Application.persistentDataPath + "/UserData.bytes";

    #endregion

    #region AssetBundle

    public static string ABConfigName => "ABconfig.json";

    /// <summary>
    /// 包内的AB配置
    /// </summary>
    public static string ABConfigPath_WWW => "file://" + Application.streamingAssetsPath + "/" + ABConfigName;

    /// <summary>
    /// 下载更新后保存的AB配置
    /// </summary>
    public static string ABConfigPath_Persistent => Application.persistentDataPath + "/" + ABConfigName;

    public static string ABConfigPath_Persistent_WWW => "file://" + ABConfigPath_Persistent;

    /// <summary>
    /// 包内AB目录
    /// </summary>
    public static string AssetBundlePath => Application.streamingAssetsPath + "/AssetBundles";

    public static string AssetBundlePath_WWW => "file://" + AssetBundlePath;

    /// <summary>
    /// 下载的AB保存目录
    /// </summary>
    public static string DownloadAssetBundlePath_Save => Application.persistentDataPath + "/AssetBundles";

    /// <summary>
    /// 资源名到AB名的映射表
    /// </summary>
    public static string Asset2abMapName => "asset2abmap";

    #endregion
}
