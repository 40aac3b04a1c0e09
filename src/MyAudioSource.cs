/*
 * Wraps one AudioSource with its name and category and records when it was last used, so the owner
 * can detect and destroy sources that are stopped and untouched.
 */
using UnityEngine;

public class MyAudioSource
{
    public string AudioName;
    public AudioSource Target;

    private const float EXPIRE_TIME = 300f; // 过期时间
    public EAudioType AudioType;
    private float _lastAccessTime; // 最近访问时间
    /// <summary>
    /// Shared counter, so each wrapper gets a distinct number starting at 1, shown in its log
    /// messages.
    /// </summary>
    private static int _index;

    private readonly int _selfIndex;

    public MyAudioSource()
    {
        _selfIndex = ++_index;
    }

    public void Release()
    {
        Target.clip = null;
        Object.Destroy(Target);
        LogUtil.Log($"音乐{AudioName}被释放!_selfIndex = {_selfIndex}");
    }

    public void ResetAccessTime()
    {
        _lastAccessTime = Time.realtimeSinceStartup;
    }

    private bool IsDated()
    {
        return Time.realtimeSinceStartup - _lastAccessTime > EXPIRE_TIME;
    }

    public bool IsUnused()
    {
        if (Target == null)
        {
            LogUtil.LogError($"检测错误!音乐{AudioName}已经被释放!_selfIndex = {_selfIndex}");
            return true;
        }
        return IsDated() && !Target.isPlaying;
    }
}
