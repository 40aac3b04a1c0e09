/*
 * Tracks one cached asset's load state, groups, permanence, last access time and weakly held
 * users, and answers whether it may be freed; the loader queries IsUnUse and calls Release, which
 * subclasses extend to free the actual objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class CachedAssetInfo
{
    private const float EXPIRE_TIME = 10; // 资源的过期时间（距离相应的时间过去了多久，就算多久没有被使用过）

    public AssetLoadState LoadState;
    private float _lastAccessTime; // 资源最近的访问时间
    private List<string> _groupNames = new List<string>(); // 相关的group
    public bool IsPermanent { get; set; }
    public int ReferenceCount { get; set; }
    public string Name { get; set; }

    private List<System.WeakReference> _referenceObj = new List<System.WeakReference>(); // 资源的引用（用弱引用）

    public void ResetAccessTime()
    {
        _lastAccessTime = Time.realtimeSinceStartup;
    }

    public bool IsDated()
    {
        return Time.realtimeSinceStartup - _lastAccessTime > EXPIRE_TIME;
    }

    public float GetLastTime()
    {
        return Time.realtimeSinceStartup - _lastAccessTime;
    }

    public virtual void Release()
    {
        _groupNames.Clear();
        LoadState = AssetLoadState.None;
        _referenceObj.Clear();
        LogUtil.Log("资源被释放了,Name = " + Name);
    }

    public bool IsUnUse()
    {
        // All five must hold: not permanent, in no group, over ten seconds since last access,
        // fully loaded, and no live referencing object. Release sets the state to None, so a
        // released entry no longer qualifies.
        return !IsPermanent && !HasGroupName() && IsDated() && LoadState == AssetLoadState.Loaded && !ExistReferenceObj();
    }

    public bool HasCachedTheGroup(string groupName)
    {
        return _groupNames.Contains(groupName);
    }

    private bool HasGroupName()
    {
        return _groupNames.Count > 0;
    }

    public bool RemoveGroupName(string groupName)
    {
        return _groupNames.Remove(groupName);
    }

    public void AddGroupName(string groupName)
    {
        // Null or empty names and repeats are ignored, so each group appears once and one removal
        // clears it.
        if (!string.IsNullOrEmpty(groupName) && !_groupNames.Contains(groupName))
        {
            _groupNames.Add(groupName);
        }
    }

    public void AddReferenceObj(Object obj)
    {
        if (obj == null) return;
        var weakObj = new System.WeakReference(obj);
        _referenceObj.Add(weakObj);
    }

    public void RemoveNullReference()
    {
        // Also run by ExistReferenceObj, so each IsUnUse check first drops references whose
        // objects have been collected.
        for (var ii = _referenceObj.Count - 1; ii >= 0; ii--)
        {
            var weakRef = _referenceObj[ii];
            if (weakRef.Target == null)
            {
                _referenceObj.Remove(weakRef);
            }
        }
    }

    public bool ExistReferenceObj()
    {
        RemoveNullReference();
        return _referenceObj.Count > 0;
    }
}
