/*
 * Carries one queued asset request: the name, the callback that receives the loaded object, the
 * group to tag it with, and the permanence and delay flags.
 */
using UnityEngine;
using System;

// 资源请求
public class AssetReqInfo
{
    public bool IsPermanent;
    public string AssetName; // 资源名
    public Action<UnityEngine.Object> CallBack; // 资源获取成功之后的回调
    public bool Delay; // 真正加载资源之前先等待1帧，处理遮罩效果之后能表现动画。true-延迟，false-不延迟
    public string GroupName; // 适用界面

    public AssetReqInfo(string assetName, Action<UnityEngine.Object> callBack, bool delay, bool isPermanent, string groupName)
    {
        AssetName = assetName;
        CallBack = callBack;
        Delay = delay;
        IsPermanent = isPermanent;
        GroupName = groupName;
    }
}
