/*
 * Boots the game: Start shows a splash page and launches a coroutine that waits one end-of-frame,
 * creates components for attribute-tagged types, then initializes the resource system. Once
 * resources are ready, the callback creates the post-resource components, starts the async load of
 * singleton windows and marks init as done. The game starts only after both the resource callback
 * and the splash callback have fired, in either order, tracked by _initComplete and
 * _splashComplete. Unity lifecycle messages (frame updates, GUI, quit, pause, focus) are forwarded
 * to public events so other code can subscribe without being a MonoBehaviour itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reached by other code as GameManager.instance; for example, ResourceManager.Init reads
/// ResourceLoadType from it.
/// </summary>
public class GameManager : SingletonBehaviour<GameManager>
{
    public Canvas RootCanvas;
    public GameObject Bg;
    public float BaseScreenWidth = 1080;
    public float BaseScreenHeight = 1920;
    private float _rootCanvasRealWidth = 1080;
    private float _rootCanvasRealHeight = 1920;
    private float _rootCanvasScaler = 1;
    public bool IgnoreAssetBundleUpdate = true;
    public bool HasNetwork = true;
    /// <summary>
    /// Chooses the loader that ResourceManager.Init adds: Resources selects ResourceLoader,
    /// AssetBundle selects AssetBundleLoader, and any other value makes Init throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public EResourceLoadType ResourceLoadType;
    public ECountry Coutry;

    /// <summary>
    /// Set in Awake from MemoryHelper, so any value typed in the inspector would be replaced at
    /// startup.
    /// </summary>
    [HideInInspector]
    public ELanguageType LanguageType;

    public delegate void LifeCircleCallback();

    /// <summary>
    /// Each event starts with an empty handler, so invoking it before anyone subscribes does
    /// nothing harmful.
    /// </summary>
    public event LifeCircleCallback HandleUpdate = () => { };
    public event LifeCircleCallback HandleFixedUpdate = () => { };
    public event LifeCircleCallback HandleLatedUpdate = () => { };
    public event LifeCircleCallback HandleOnGUI = () => { };
    public event LifeCircleCallback HandleOnApplicationQuit = () => { };
    public event LifeCircleCallback HandleOnResume = () => { };
    public event LifeCircleCallback HandleOnPause = () => { };
    public event LifeCircleCallback HandleOnLoseFocus = () => { };
    
    public string PackageName = "com.product.ysk";
    private float _bgScaler;
    private GameObject _splashWindow;
    /// <summary>
    /// Both flags must be true before DoGameStartCheck goes on; each one is set only by its own
    /// callback.
    /// </summary>
    private bool _initComplete;
    private bool _splashComplete;
    /// <summary>
    /// Last focus and pause states reported by Unity; DoOnResumeCheck reads both.
    /// </summary>
    private bool _isFocus;
    private bool _isPause;

    /// <summary>
    /// Runs before Start. The LogLevel config is applied first so the log calls after it follow
    /// that level. Then language and settings are loaded, DOTween is set up, the frame rate is
    /// capped at 60 and the screen is kept from sleeping.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        LogUtil.SetLogLevel(FileHelper.ReadGameConfig("LogLevel"));
        LanguageType = MemoryHelper.GetLanguageType();
        MemoryHelper.InitSettings();
        LogUtil.Log("Screen.fullScreen = " + Screen.fullScreen);

        LogUtil.Log("awake complete");
        
        DOTween.Init();
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    private void SetRootCanvasData()
    {
        LogUtil.Log("SetRootCanvasData!!!");
    }

    private void InitScreenAdaptionArguments()
    {
        LogUtil.Log("InitScreenAdaptionArguments!!!");
        float windowScale;
        float scaleX = Screen.width / BaseScreenWidth;
        float scaleY = Screen.height / BaseScreenHeight;
        //Width
        if (scaleX < scaleY)
        {
            windowScale = scaleX;
            _rootCanvasRealWidth = BaseScreenWidth;
            _rootCanvasRealHeight = Screen.height / scaleX;
            _bgScaler = scaleY / scaleX;
        }
        //Height
        else
        {
            windowScale = scaleY;
            _rootCanvasRealWidth = Screen.width / scaleY;
            _rootCanvasRealHeight = BaseScreenHeight;
            _bgScaler = scaleX / scaleY;
        }
        _rootCanvasScaler = windowScale;
        LogUtil.Log(string.Format("windowScale:{0} ,Width：{1}， Height：{2}," +
                                "BgScale :{3}", windowScale, _rootCanvasRealWidth,
            _rootCanvasRealHeight, _bgScaler) + String.Format("Screen.width:{0} ,Screen.height：{1}", Screen.width, Screen.height));
    }

    private void Start()
    {
        LogUtil.Log("Start!!!");
        // The splash is created synchronously before the coroutine starts, so it is already on the
        // canvas during the end-of-frame wait and the creation of singletons.
        LoadSplash();
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        LogUtil.Log("Init!!!");
        yield return new WaitForEndOfFrame();
        // ResourceManager carries AutoCreateOnGameStart, so CreateSingletonBehaviour adds it
        // before ResourceManager.instance is used below.
        CreateSingletonController();
        CreateSingletonBehaviour();
        LogUtil.Log("Application.dataPath = " + Application.dataPath);
        LogUtil.Log("Application.persistentDataPath = " + Application.persistentDataPath);
        LogUtil.Log("Application.streamingAssetsPath = " + Application.streamingAssetsPath);
        //先初始化资源系统
        ResourceManager.instance.Init(() =>
        {
            // These steps run inside the loader's completion callback, which may arrive on a later
            // frame than Init.
            CreateAfterResourceInit();
            // The window batch finishes through its own async callback, so the flag and start
            // check below do not wait for the windows to be instantiated.
            CreateSingletonWindow();
            //游戏开始检测，开启游戏逻辑
            _initComplete = true;
            DoGameStartCheck();
        });
    }

    /// <summary>
    /// Loads Page_splash directly from Resources rather than through ResourceManager, which has not
    /// been initialized when Start calls this. The page is parented to RootCanvas and given a
    /// Page_splash component. The callback passed to InitData marks the splash done and runs the
    /// start check.
    /// </summary>
    private void LoadSplash()
    {
        LogUtil.Log("LoadSplash!!!");
        _splashWindow = Resources.Load<GameObject>("Page_splash");
        _splashWindow = Instantiate(_splashWindow);
        _splashWindow.transform.SetParent(RootCanvas.transform);
        _splashWindow.transform.localScale = Vector3.one;
        _splashWindow.transform.localPosition = Vector3.zero;
        // Anchors at (0,0) and (1,1) with zero offsets make the RectTransform fill the whole
        // parent canvas.
        _splashWindow.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
        _splashWindow.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
        _splashWindow.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
        _splashWindow.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
        _splashWindow.SetActive(true);
        var uiComp = _splashWindow.AddComponent<Page_splash>();
        uiComp.DoAutoLoadUIObj();
        uiComp.InitData(new Action(()=>
        {
            _splashComplete = true;
            DoGameStartCheck();
        }));
    }

    /// <summary>
    /// Called from both the resource callback and the splash callback. For example, if the splash
    /// finishes first, the check returns because _initComplete is still false; when resources
    /// finish later, both flags are true and ReadyStartGame runs.
    /// </summary>
    private void DoGameStartCheck()
    {
        if(!_initComplete || !_splashComplete) return;
        ReadyStartGame();
    }

    void ReadyStartGame()
    {
        StartGame();
    }
    
    /// <summary>
    /// Shows Permanent_GoldenFinger, lets MemoryHelper run its day-change check and store the play
    /// time, then switches to the city scene. The splash stays visible until SceneLoader reports
    /// that the change is complete, and only then is it hidden and destroyed.
    /// </summary>
    void StartGame()
    {
        LogUtil.Log("StartGame");
        Permanent_GoldenFinger.instance.Show();
        MemoryHelper.DoAnotherDayCheck();
        MemoryHelper.SetLastGameTime();
        SceneLoader.instance.ChangeScene2City(() =>
        {
            _splashWindow.SetActive(false);
            Destroy(_splashWindow);
        });
    }

    public float GetBgScale()
    {
        return _bgScaler;
    }

    public float GetRootCanvasWidth()
    {
        return _rootCanvasRealWidth;
    }

    public float GetRootCanvasHeight()
    {
        return _rootCanvasRealHeight;
    }

    public float GetRootCanvasScale()
    {
        return _rootCanvasScaler;
    }

    public float GetRootCanvasScaler()
    {
        // Returns the canvas's live scaleFactor, unlike GetRootCanvasScale, which returns the
        // stored _rootCanvasScaler field.
        return RootCanvas.scaleFactor;
    }
    /// <summary>
    /// 创建控制器单例
    /// </summary>
    void CreateSingletonController()
    {
        // Each type that Util.GetAttributeList finds for ControllerAttribute gets its own new
        // GameObject, named after the type's full name.
        LogUtil.Log("CreateSingletonController!!!");
        var typeList = Util.GetAttributeList(typeof(ControllerAttribute));
        int length = typeList.Count;
        for (var i = 0; i < length; i++)
        {
            // AddComponent needs a component type, so tagged types that are not MonoBehaviour
            // subclasses are skipped.
            if (typeList[i].IsSubclassOf(typeof(MonoBehaviour)))
            {
                LogUtil.Log("创建SingletonController:" + typeList[i].FullName);
                (new GameObject(typeList[i].FullName)).AddComponent(typeList[i]);
            }
        }
    }

    /// <summary>
    /// 创建行为单例
    /// </summary>
    void CreateSingletonBehaviour()
    {
        LogUtil.Log("CreateSingletonBehaviour!!!");
        var typeList = Util.GetAttributeList(typeof(AutoCreateOnGameStartAttribute));
        int length = typeList.Count;
        for (var i = 0; i < length; i++)
        {
            // GameManager is excluded from the results because it is the component already running
            // this code.
            if (typeList[i] == typeof(GameManager)) continue;
            if (typeList[i].IsSubclassOf(typeof(MonoBehaviour)))
            {
                (new GameObject(typeList[i].FullName)).AddComponent(typeList[i]);
            }
        }
    }

    /// <summary>
    /// 资源初始化后创建行为单例
    /// </summary>
    void CreateAfterResourceInit()
    {
        // Same pattern for AutoCreateAfterResourcesInitAttribute. This runs only inside the
        // ResourceManager.Init callback, so these components are created after the loader and the
        // permanent assets are ready.
        LogUtil.Log("CreateAfterResourceInit!!!");
        var typeList = Util.GetAttributeList(typeof(AutoCreateAfterResourcesInitAttribute));
        int length = typeList.Count;
        for (var i = 0; i < length; i++)
        {
            if (typeList[i].IsSubclassOf(typeof(MonoBehaviour)))
            {
                (new GameObject(typeList[i].FullName)).AddComponent(typeList[i]);
            }
        }
    }

    /// <summary>
    /// 创建窗口单例
    /// </summary>
    void CreateSingletonWindow()
    {
        LogUtil.Log("CreateSingletonWindow!!!");
        // Each type implementing ISingletonWindow uses its full type name as an asset name. All of
        // them are loaded in one async batch in group SingletonWindow, which is not permanent.
        var typeList = Util.GetInterfaceList(typeof(ISingletonWindow));
        int length = typeList.Count;
        // The list is built in the same order as typeList, so index i pairs each asset name with
        // its window type.
        List<string> windowNameList = new List<string>(length);
        for (var i = 0; i < length; i++)
        {
            string windowName = typeList[i].FullName;
            windowNameList.Add(windowName);
        }

        ResourceManager.instance.LoadAssetAsync(windowNameList,  (objList) =>
        {
            int count = objList.Count;
            for (var i = 0; i < count; i++)
            {
                string windowName = windowNameList[i];
                // The name keys into objList; an entry that is null or not a GameObject is
                // skipped.
                GameObject windowObj = objList[windowName] as GameObject;
                if (windowObj != null)
                {
                    windowObj = Instantiate(windowObj, RootCanvas.transform);
                    if (windowObj == null)
                    {
                        LogUtil.LogWarning("加载obj失败，windowName:" + windowName);
                        // Returning here leaves the whole callback, so no later window in the list
                        // is processed.
                        return;
                    }
                    windowObj.SetActive(true);
                    var com = windowObj.AddComponent(typeList[i]);
                    if (com is ISingletonWindow == false)
                    {
                        LogUtil.Log("component is null!!");
                        return;
                    }
                    // Renaming to the type's full name replaces the "(Clone)" suffix that
                    // Instantiate adds.
                    windowObj.name = windowName;
                    windowObj.transform.localScale = Vector3.one;
                    windowObj.transform.localPosition = Vector3.zero;
                    windowObj.GetComponent<RectTransform>().anchorMax = new Vector2(1.0f, 1.0f);
                    windowObj.GetComponent<RectTransform>().anchorMin = new Vector2(0.0f, 0.0f);
                    windowObj.GetComponent<RectTransform>().offsetMax = new Vector2(0, 0);
                    windowObj.GetComponent<RectTransform>().offsetMin = new Vector2(0, 0);
                    // Each window is set up while active, then left inactive until other code
                    // shows it.
                    windowObj.SetActive(false);
                }
            }
        },"SingletonWindow",false);
    }
    
    public void QuitGame()
    {
        // Runs the quit handlers directly, then asks Unity to quit.
        OnApplicationQuit();
        Application.Quit();
    }

    #region Life Cycle (Method List)

    void Update()
    {
        // Each lifecycle message invokes the matching event, so subscribers get per-frame calls
        // through this one component.
        HandleUpdate?.Invoke();
    }

    void FixedUpdate()
    {
        HandleFixedUpdate?.Invoke();
    }

    void LateUpdate()
    {
        HandleLatedUpdate?.Invoke();
    }

    void OnGUI()
    {
        HandleOnGUI?.Invoke();
    }

    void OnDestroy()
    {
        // Runs whenever this component is destroyed, including when the application shuts down,
        // and stores the exit time.
        MemoryHelper.SetGameExitTime();
    }

    void OnApplicationQuit()
    {
        HandleOnApplicationQuit?.Invoke();
    }

    void OnApplicationFocus(bool focus)
    {
        // The flag is updated before the resume check so the check sees the new state; losing
        // focus also raises HandleOnLoseFocus.
        _isFocus = focus;
        DoOnResumeCheck();
        LogUtil.Log(string.Format("OnApplicationFocus,{0}", focus));
        if (focus == false)
        {
            HandleOnLoseFocus?.Invoke();
        }
    }

    void OnApplicationPause(bool pause)
    {
        // As with focus, the flag is set before the check; pausing also raises HandleOnPause.
        _isPause = pause;
        DoOnResumeCheck();
        LogUtil.Log(string.Format("OnApplicationPause,{0}", pause));
        if (pause)
        {
            HandleOnPause?.Invoke();
        }
    }

    private void DoOnResumeCheck()
    {
        // Resume fires only when the app is focused and not paused. For example, on return Unity
        // sends pause(false) and focus(true): whichever arrives second meets the condition and
        // fires it once. At launch the first focus(true) also fires it, because _isPause starts
        // false.
        if (!_isPause && _isFocus)
        {
            HandleOnResume?.Invoke();
        }
    }
    #endregion
}
