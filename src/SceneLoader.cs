/*
 * Switches between the city and battle scenes and then brings the UI to the city page. Each
 * ChangeScene2X call stops audio, sets IsLoading and starts a named stopwatch. It then waits for
 * two conditions, the scene load and the loading screen, kept as local flags captured by the
 * callbacks. GotoCity and GotoBattle return early until both are true, so whichever completion
 * arrives last does the final work: closing Permanent_Loading, starting background music, stopping
 * the stopwatch, clearing IsLoading and calling onComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 场景加载器
/// </summary>
[AutoCreateOnGameStart]
public class SceneLoader : SingletonBehaviour<SceneLoader>
{
    /// <summary>
    /// 是否在加载场景（加载画面和场景都加载完才为 false）
    /// </summary>
    public bool IsLoading { get; private set; } = false;

    /// <summary>
    /// Unlisted scene types map to an empty name, which LoadSceneAsync treats as nothing to load.
    /// </summary>
    private string GetSceneName(ESceneType sceneType)
    {
        string sceneName = "";

        switch (sceneType)
        {
            case ESceneType.Launch:
                sceneName = "launch";
                break;
            case ESceneType.City:
                sceneName = "city";
                break;
            case ESceneType.Battle:
                sceneName = "battle";
                break;
        }

        return sceneName;
    }

    private void LoadSceneAsync(ESceneType sceneType, Action onComplete = null,
        LoadSceneMode sceneMode = LoadSceneMode.Single)
    {
        var sceneName = this.GetSceneName(sceneType);

        LogUtil.Log("切换场景,sceneName = " + sceneName);

        // An empty name returns before any load starts, so onComplete is not called.
        if (string.IsNullOrEmpty(sceneName))
        {
            return;
        }

        //切换场景之后，把target view设置null
        UIController.instance.CurrentSceneType = sceneType;

        StartCoroutine(DoLoadSceneAsync(sceneName, onComplete, sceneMode));
    }

    private IEnumerator DoLoadSceneAsync(string sceneName, Action onComplete, LoadSceneMode sceneMode)
    {
        // The loop polls isDone once per frame. With the default LoadSceneMode.Single the current
        // scenes are replaced, while objects marked DontDestroyOnLoad, such as the singletons,
        // survive.
        AsyncOperation op = SceneManager.LoadSceneAsync(sceneName, sceneMode);

        while (!op.isDone)
        {
            LogUtil.Log(string.Format("load scene progress = {0}", op.progress));
            yield return null;
        }

        onComplete?.Invoke();
    }

    /// <summary>
    /// 进入城镇
    /// </summary>
    public void ChangeScene2City(Action onComplete = null)
    {
        //场景切换的时候停止播放所有的声音
        AudioManager.instance.StopAllAudio();

        IsLoading = true;

        StopwatchHelper.StartStopwatch("ChangeScene2City");

        bool changeSceneComplete = false;
        bool loadingComplete = true;//因为进入城镇没有战斗前进度条的加载，所以loading为true

        this.LoadSceneAsync(ESceneType.City, () =>
        {
            // LoadCityMapAsync calls back at once with null, so the city path finishes right after
            // the scene load.
            this.LoadCityMapAsync(obj =>
            {
                changeSceneComplete = true;

                this.GotoCity(changeSceneComplete, loadingComplete, onComplete);
            });
        });
    }

    private void GotoCity(bool changeSceneComplete, bool loadingComplete, Action onComplete)
    {
        if (!(changeSceneComplete && loadingComplete))
        {
            return;
        }

        // The closing steps run only after the window change to "Page_City" reports completion.
        UIController.instance.ChangeWindow("Page_City", null, () =>
        {
            Permanent_Loading.instance.Close();

            AudioManager.instance.PlayBgByCurrentSceneType();

            StopwatchHelper.StopStopwatch("ChangeScene2City");

            IsLoading = false;

            onComplete?.Invoke();
        });
    }

    private void LoadCityMapAsync(Action<GameObject> onComplete)
    {
        onComplete?.Invoke(null);
    }

    /// <summary>
    /// 进入战斗
    /// </summary>
    public void ChangeScene2Battle(int levelId, List<string> props = null, Action onComplete = null)
    {
        //场景切换的时候停止播放所有的声音
        AudioManager.instance.StopAllAudio();

        IsLoading = true;

        StopwatchHelper.StartStopwatch("ChangeScene2Battle");

        // Both callbacks capture these same variables, so the later one sees the flag set by the
        // earlier. Example: the scene loads first and GotoBattle(true, false) returns; the loading
        // screen then finishes and GotoBattle(true, true) proceeds.
        bool changeSceneComplete = false;
        bool loadingComplete = false;

        Permanent_Loading.instance.Show();
        // Assigning replaces any handler set by an earlier call.
        Permanent_Loading.instance.HandleLoadingComplete = () =>
        {
            loadingComplete = true;
            this.GotoBattle(changeSceneComplete, loadingComplete, levelId, props, onComplete);
        };

        this.LoadSceneAsync(ESceneType.Battle, () =>
        {
            changeSceneComplete = true;
            this.GotoBattle(changeSceneComplete, loadingComplete, levelId, props, onComplete);
        });

    }

    private void GotoBattle(bool changeSceneComplete, bool loadingComplete, int levelId, List<string> props,
        Action onComplete)
    {
        if (!(changeSceneComplete && loadingComplete))
        {
            return;
        }

        Action handleChangeBattleComplete = () =>
        {
            Permanent_Loading.instance.Close();

            AudioManager.instance.PlayBgByCurrentSceneType();

            StopwatchHelper.StopStopwatch("ChangeScene2Battle");

            IsLoading = false;
            onComplete?.Invoke();
        };

        var target = UIController.instance.GetCurrentUIManager();
        // Already on the city page: finish at once. Otherwise return to "Page_City" first and
        // finish in its callback.
        if (target is Page_City)
        {
            handleChangeBattleComplete?.Invoke();
        }
        else
        {
            UIController.instance.ReturnBack("Page_City",handleChangeBattleComplete);
        }
    }
}
