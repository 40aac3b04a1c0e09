/// <summary>
/// TG SDK场景的定义，这里根据自己项目里的场景定义进行添加
/// </summary>
public class TGSDKSceneId
{
    /// <summary>
    /// 资源作弊打开场景监听
    /// </summary>
    public const string SCENE_OPEN_CHEATING = "YOUR_TGSDK_SCENE_ID_OPEN";

    /// <summary>
    /// 资源作弊关闭场景监听
    /// </summary>
    public const string SCENE_CLOSE_CHEATING = "YOUR_TGSDK_SCENE_ID_CLOSE";

    /// <summary>
    /// 请求播放广告
    /// </summary>
    public const string SCENE_PLAY_ADS = "YOUR_TGSDK_SCENE_ID_PLAY_ADS";
}
