/*
 * Plays named audio clips and sorts them by name prefix into background music and effects, each
 * category gated by a switch that Awake reads from MemoryHelper and the CanPlay properties write
 * back. Every name maps to a list of MyAudioSource wrappers, each owning an AudioSource component
 * on this object and its own copy of the clip. PlayAudio finds or creates an entry, and the pause,
 * stop, volume and query calls work on those lists. A repeating check destroys a few wrappers per
 * pass that are stopped and have been untouched long enough.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

[AutoCreateOnGameStart()]
public class AudioManager : SingletonBehaviour<AudioManager>
{
    private const string BG_PREFIX = "bgm_";
    private const string EFFECT_PREFIX = "sfx_";

    /// <summary>
    /// Caps how many idle sources one pass of DoReleaseAudioCheck destroys; once reached, the rest
    /// wait for a follow-up pass one second later.
    /// </summary>
    private const int MAX_DESTROY_PER_FRAME = 5; // 每帧销毁的最大音效数量

    /// <summary>
    /// 切换背景音乐的动画序列
    /// </summary>
    private Sequence _bgMusicSwitchSequence;
    /// <summary>
    /// 背景音乐的音量渐变效果
    /// </summary>
    private Tween _bgVolumIncrease;

    private bool _canPlayBgAudio = true;
    private bool _canPlayEffectAudio = true;
    /// <summary>
    /// Keyed by the full audio name. Background names only use the first wrapper in their list,
    /// while effect names can collect several so overlapping plays each get a source. Lists are
    /// emptied but never removed from the dictionary.
    /// </summary>
    private readonly Dictionary<string, List<MyAudioSource>> _audioClips = new Dictionary<string, List<MyAudioSource>>();

    public bool CanPlayBgAudio
    {
        get { return _canPlayBgAudio; }
        set
        {
            if (_canPlayBgAudio == value) return;
            // The field is updated before PlayBgByCurrentSceneType runs because PlayAudio checks
            // it through CheckIsAudioOpen; with the old value still in place the replay would be
            // refused.
            _canPlayBgAudio = value;
            MemoryHelper.SetMusicState(_canPlayBgAudio);
            if (!_canPlayBgAudio)
            {
                StopAudio(EAudioType.Bg);
            }
            else
            {
                PlayBgByCurrentSceneType();
            }
        }
    }

    public bool CanPlayEffectAudio
    {
        get { return _canPlayEffectAudio; }
        set
        {
            if (_canPlayEffectAudio == value) return;
            _canPlayEffectAudio = value;
            MemoryHelper.SetSoundState(_canPlayEffectAudio);
            if (!_canPlayEffectAudio)
            {
                StopAudio(EAudioType.Effect);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _canPlayBgAudio = MemoryHelper.GetMusicState();
        _canPlayEffectAudio = MemoryHelper.GetSoundState();
        InvokeRepeating(nameof(DoReleaseAudioCheck), 30, 60f); // 30秒后开始，每60秒检查下是否有需要释放的音效
    }

    private void DoReleaseAudioCheck()
    {
        LogUtil.Log("音效释放检测!");
        var destroyCount = 0;
        var allAudio = _audioClips.Values.ToList();
        foreach (var audioList in allAudio)
        {
            // Walking backwards keeps RemoveAt from shifting unvisited entries into an index
            // already passed.
            for (var ii = audioList.Count - 1; ii >= 0; ii--)
            {
                var audioSource = audioList[ii];
                if (audioSource.IsUnused())
                {
                    audioSource.Release();
                    audioList.RemoveAt(ii);
                    destroyCount++;
                }
                // The cap counts across all names, not per list; with 12 idle sources, this pass
                // and two follow-ups one second apart destroy 5, 5 and 2.
                if (destroyCount >= MAX_DESTROY_PER_FRAME)
                {
                    Invoke(nameof(DoReleaseAudioCheck), 1);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 播放声音资源，如果资源不存在，会自动加载资源播放出来，如果资源已经存在，直接播放，如果资源同时有多个实例存在，会播放一个空闲的实例。
    /// </summary>
    /// <param name="audioName"></param>
    /// <param name="delayTime"></param>
    /// <param name="loop"></param>
    public MyAudioSource PlayAudio(string audioName, float delayTime = -1f, bool loop = false)
    {
        // A null or empty name, or a name whose category is switched off, returns null before any
        // list is created.
        if (string.IsNullOrEmpty(audioName) || !CheckIsAudioOpen(audioName)) return null;
        if (!_audioClips.TryGetValue(audioName, out var myAudioSources))
        {
            myAudioSources = new List<MyAudioSource>();
            _audioClips.Add(audioName, myAudioSources);
        }

        var audioType = GetAudioType(audioName); // 获取声音类型
        if (audioType != EAudioType.Bg)
        {
            // 如果是特效声音，0.2秒内的同一声音只能播放一次，避免创建大量Source
            var limitTime = 0.2f;
            // If any instance of this name is playing and its playback position is under 0.2
            // seconds, the call returns null. For example, a second sfx_click request while the
            // first is 0.1 s in is refused; at 0.3 s in it goes ahead on an idle or newly created
            // source.
            var current = myAudioSources.Find(item => item.Target.isPlaying && item.Target.time < limitTime);
            if (current != null)
            {
                return null;
            }
        }

        MyAudioSource myAudioSource;
        if (audioType == EAudioType.Bg)
        {
            // Background music keeps a single source per name: the first wrapper is reused whether
            // or not it is playing.
            myAudioSource = myAudioSources.Count > 0 ? myAudioSources[0] : null; // 如果是背景音乐，则使用第一个AudioSource播放
        }
        else
        {
            // 找可用的MyAudioSource
            myAudioSource = myAudioSources.Find(item => !item.Target.isPlaying);
        }
        // A new wrapper is built only when no reusable one exists; if the clip fails to load,
        // nothing is added to the list and null is returned.
        if (myAudioSource == null)
        {
            myAudioSource = new MyAudioSource();
            var audioClip = ResourceManager.instance.LoadAsset<AudioClip>(audioName, null, "", false);
            if (audioClip == null)
            {
                LogUtil.LogWarning("PlayAudio失败，音频资源加载失败,audioName:" + audioName);
                return null;
            }
            // The loaded clip is copied with Instantiate so each AudioSource holds its own
            // instance, which Release later detaches before destroying the component.
            audioClip = Instantiate(audioClip);
            var audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.clip = audioClip;
            myAudioSource.Target = audioSource;
            myAudioSource.AudioName = audioName;
            myAudioSource.AudioType = GetAudioType(audioName);
            myAudioSources.Add(myAudioSource);
        }

        myAudioSource.ResetAccessTime();
        myAudioSource.Target.loop = loop;
        if (delayTime > 0f)
            myAudioSource.Target.PlayDelayed(delayTime);
        else
            myAudioSource.Target.Play();

        return myAudioSource;
    }

    /// <summary>
    /// Classification is by prefix only: bgm_ gives Bg, sfx_ gives Effect, and any other name logs
    /// a warning and is treated as an effect, subject to the effect switch and the 0.2 s repeat
    /// limit.
    /// </summary>
    private EAudioType GetAudioType(string audioName)
    {
        if (audioName.StartsWith(BG_PREFIX))
        {
            return EAudioType.Bg;
        }

        if (audioName.StartsWith(EFFECT_PREFIX))
        {
            return EAudioType.Effect;
        }

        LogUtil.LogWarning("错误的音效命名:" + audioName);
        return EAudioType.Effect;
    }

    private bool CheckAudioIsOpen(EAudioType audioType)
    {
        var isOpen = false;
        switch (audioType)
        {
            case EAudioType.Bg:
                isOpen = _canPlayBgAudio;
                break;
            case EAudioType.Effect:
                isOpen = _canPlayEffectAudio;
                break;
        }
        return isOpen;
    }

    private bool CheckIsAudioOpen(string audioName)
    {
        return CheckAudioIsOpen(GetAudioType(audioName));
    }

    /// <summary>
    /// Pause and unpause do nothing while the name's category is switched off, unlike stopping by
    /// name, which has no such check.
    /// </summary>
    public void PauseAudio(string audioName)
    {
        if (!CheckIsAudioOpen(audioName))
        {
            return;
        }
        var allAudio = GetAudio(audioName);
        if (allAudio.Count == 0)
        {
            LogUtil.LogWarning("PauseAudio失败," + audioName + "不存在!");
            return;
        }

        foreach (var audioSource in allAudio)
        {
            audioSource.Target.Pause();
            audioSource.ResetAccessTime();
        }
    }

    public void UnpauseAudio(string audioName)
    {
        if (!CheckIsAudioOpen(audioName))
        {
            return;
        }
        var allAudio = GetAudio(audioName);
        if (allAudio.Count == 0)
        {
            LogUtil.LogWarning("UnpauseAudio失败," + audioName + "不存在!");
            return;
        }

        foreach (var audioSource in allAudio)
        {
            audioSource.Target.UnPause();
            audioSource.ResetAccessTime();
        }
    }

    /// <summary>
    /// 停止某一声音
    /// </summary>
    public void StopAudio(string audioName)
    {
        var allAudio = GetAudio(audioName);
        if (allAudio.Count == 0)
        {
            LogUtil.LogWarning("StopAudio失败," + audioName + "不存在!");
            return;
        }

        foreach (var audioSource in allAudio)
        {
            if (audioSource.Target.isPlaying)
            {
                audioSource.Target.Stop();
                audioSource.ResetAccessTime();
            }
        }
    }

    /// <summary>
    /// 停止某一类型的声音
    /// </summary>
    private void StopAudio(EAudioType audioType)
    {
        foreach (var audioList in _audioClips.Values)
        {
            foreach (var audioSource in audioList)
            {
                if (audioSource.AudioType == audioType && audioSource.Target.isPlaying)
                {
                    audioSource.Target.Stop();
                    audioSource.ResetAccessTime();
                }
            }
        }
    }

    /// <summary>
    /// 停止所有声音
    /// </summary>
    public void StopAllAudio()
    {
        foreach (var audioList in _audioClips.Values)
        {
            foreach (var audioSource in audioList)
            {
                if (audioSource.Target.isPlaying)
                {
                    audioSource.Target.Stop();
                    audioSource.ResetAccessTime();
                }
            }
        }
    }

    public List<MyAudioSource> GetPlayingAudio()
    {
        var result = new List<MyAudioSource>();
        foreach (var audioList in _audioClips.Values)
        {
            foreach (var audioSource in audioList)
            {
                if (audioSource.Target.isPlaying)
                {
                    result.Add(audioSource);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the manager's own list when the name is known, so changes to it change the cache;
    /// unknown names get a new empty list instead of null.
    /// </summary>
    public List<MyAudioSource> GetAudio(string audioName)
    {
        _audioClips.TryGetValue(audioName, out var result);
        return result ?? new List<MyAudioSource>();
    }

    public MyAudioSource GetCanUseAudio(string audioName)
    {
        return GetAudio(audioName).Find(item => !item.Target.isPlaying);
    }

    /// <summary>
    /// 设置声音大小
    /// </summary>
    /// <param name="audioName"></param>
    public void ChangeVolume(string audioName, float volume)
    {
        var allAudio = GetAudio(audioName);
        if (allAudio.Count == 0)
        {
            LogUtil.LogWarning("ChangeVolume失败," + audioName + "不存在!");
            return;
        }

        foreach (var audioSource in allAudio)
        {
            audioSource.Target.volume = volume;
        }
    }

    public void PlayBgByCurrentSceneType()
    {
        // In Launch and Battle scenes the name is empty, so PlayAudio returns at once and nothing
        // plays.
        PlayAudio(GetBgName(), loop: true);
    }

    private string GetBgName()
    {
        var currentScene = UIController.instance.CurrentSceneType;
        var bgName = "";
        // Any scene type other than City, Launch and Battle throws, and the exception reaches the
        // caller of PlayBgByCurrentSceneType, StopBgByCurrentSceneType or the CanPlayBgAudio
        // setter.
        switch (currentScene)
        {
            case ESceneType.City:
                bgName = GetCityBgName();
                break;
            case ESceneType.Launch:
            case ESceneType.Battle:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        return bgName;
    }

    private string GetCityBgName()
    {
        return "bgm_game";
    }

    public void StopBgByCurrentSceneType()
    {
        // With the empty name from Launch or Battle, StopAudio finds no entry and only logs a
        // warning.
        StopAudio(GetBgName());
    }
}
