/*
 * Runs one level of a number puzzle screen. StartGame looks up the level's config row, checks that
 * the level is unlocked, resets state, and builds the tag, click-number and current-value widgets
 * from '|'-separated config strings. Each number click appends a Sol_EnteredNumber to a queue, and
 * undo pops the newest one. Go drains the queue front to back through DoCalculate: each fly
 * animation applies one entry's calculator to a current value, then the method recurses. When the
 * queue is empty, DoGameOverCheck counts the commit, judges the current values, and opens the
 * success or failed window or leaves the level running. Level tags switch rules on: 双目标 adds a
 * second target fed by alternating entries, 目标干扰 bumps a current value per entry, 不能重复 forbids
 * repeating the last number, and 逆向 reverses the queue before calculating.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// OnAutoLoadedUIObj finds the widgets by path and then calls OnLoadedUIObj; OnAutoRelease calls
/// OnRelease and then clears the widget references.
/// </summary>
public class Page_Battle : UIBase
{
    /// <summary>
    /// 关卡配置表
    /// </summary>
    private ConfigLevel _levelConfig = null;

    /// <summary>
    /// One button per token of the level's Numbers field, in config order; HandleLastClickNumber
    /// walks this list to move the last-clicked highlight.
    /// </summary>
    private List<Sol_ClickNumber> _clickNumbers = new List<Sol_ClickNumber>();

    /// <summary>
    /// Queue of entries waiting to be committed: undo removes from the end, and DoCalculate
    /// consumes from index 0.
    /// </summary>
    private List<Sol_EnteredNumber> _enteredNumbers = new List<Sol_EnteredNumber>();
    /// <summary>
    /// Built from the level's Tag field; ContainsTag searches this list, so every rule check
    /// depends on LoadTagInfo having run for the current level.
    /// </summary>
    private List<Sol_LevelTag> _tags = new List<Sol_LevelTag>();

    /// <summary>
    /// 撤销次数
    /// </summary>
    private int _undoTimes = 0;
    /// <summary>
    /// 提交次数
    /// </summary>
    private int _commitTimes = 0;

    /// <summary>
    /// 当前目标1
    /// </summary>
    private Sol_CurrentValue _value1 = null;

    /// <summary>
    /// 当前目标2
    /// </summary>
    private Sol_CurrentValue _value2 = null;

    /// <summary>
    /// 当前标签sol
    /// </summary>
    private Sol_LevelTag _currentClickTag = null;

    private EGameState _gameState;

    /// <summary>
    /// These widget references are assigned by OnAutoLoadedUIObj from fixed child paths and set
    /// back to null in OnAutoRelease.
    /// </summary>
    public MyButton Btn_Back;
    public Text Txt_LevelId;
    public Transform Tran_LevelTag;
    public Transform Tran_CurrentValue;
    public ScrollRect Scrr_EnteredNumbers;
    public Transform Tran_EnteredNumbers;
    public Transform Tran_TempEnteredNumber;
    public Transform Tran_ClickNumbers;
    public MyButton Btn_Go;
    public Text Txt_CommitTimes;
    public MyButton Btn_Undo;
    public Transform Tran_TagDes;
    public MyButton Btn_Shade_TagDes;
    public Transform Tran_TagDesContent;
    public Text Txt_Tag;
    public Text Txt_TagDes;

    /// <summary>
    /// Runs once after widget lookup; it wires the buttons and the retry/next messages, and the tag
    /// description popup starts hidden.
    /// </summary>
    protected override void OnLoadedUIObj()
    {
        Btn_Back.onClick.AddListener(OnBackBtnClick);
        Btn_Go.onClick.AddListener(OnGoBtnClick);
        Btn_Undo.onClick.AddListener(OnUndoBtnClick);
        Btn_Shade_TagDes.onClick.AddListener(CloseTagDes);

        // Both handlers restart through StartGame using _levelConfig.Id, so a level must already
        // have been started when these messages arrive.
        MessageDispatcher.AddListener(DispatcherName.RETRY_GAME, OnReceiveRetryMsg);
        MessageDispatcher.AddListener(DispatcherName.START_NEXT, OnReceiveNextMsg);

        Tran_TagDes.gameObject.SetActive(false);
    }

    public override void InitData(object[] args)
    {
        // args[0] must be a boxed int; any other type makes the cast throw InvalidCastException.
        int levelId = (int)args[0];
        StartGame(levelId);
    }
    #region Game
    /// <summary>
    /// 开始游戏
    /// </summary>
    /// <param name="levelId"></param>
    private void StartGame(int levelId)
    {
        //读取配置表
        if (!ConfigUtil.ConfigLevelData.TryGetValue(levelId.ToString(), out var config))
        {
            // On a missing id or a locked level nothing is reset, so the previous level's state
            // and widgets stay as they were.
            LogUtil.LogError($"开始游戏失败,关卡表里没有关卡{levelId}");
            return;
        }

        if (!UserDataManager.instance.CheckIsLevelUnlock(levelId))
        {
            LogUtil.LogError($"开始游戏失败,关卡{levelId}未解锁!");
            return;
        }

        // InitData clears _levelConfig, so the config is assigned only after the reset.
        // LoadTagInfo must run before LoadCurrentValueInfo, because the latter asks ContainsTag
        // about 双目标.
        InitData();
        _levelConfig = config;

        LoadLevelIdInfo();
        LoadTagInfo();
        LoadClickNumbersInfo();
        LoadCurrentValueInfo();
        LoadCommitInfo();
    }

    /// <summary>
    /// Total entries committed across all commits of this attempt; it is passed to UpdateLevelData
    /// and to the success window.
    /// </summary>
    private int _step = 0;

    /// <summary>
    /// Resets the per-attempt counters, flags and lists; the widgets themselves are rebuilt by the
    /// individual Load methods.
    /// </summary>
    private void InitData()
    {
        _step = 0;
        _undoTimes = 0;
        _commitTimes = 0;
        _value1 = null;
        _value1 = null;
        _levelConfig = null;
        _tags = new List<Sol_LevelTag>();
        _enteredNumbers = new List<Sol_EnteredNumber>();
        _clickNumbers = new List<Sol_ClickNumber>();
        _currentClickTag = null;
        _gameState = EGameState.Running;
    }
    #endregion

    #region 显示信息
    private void LoadLevelIdInfo()
    {
        Txt_LevelId.text = $"第{_levelConfig.Id}关";
    }

    private void LoadTagInfo()
    {
        _tags.Clear();
        Tran_LevelTag.DestroyAllChild();
        // One Sol_LevelTag per '|' piece, so a Tag of "A|B" gives two tag widgets, and each piece
        // is handed to its widget's InitData unchanged.
        string[] tags = _levelConfig.Tag.Split('|');
        foreach (string tag in tags)
        {
            Sol_LevelTag sol = Sol_LevelTag.Initialization("Sol_LevelTag", Tran_LevelTag, true, true);
            sol.InitData(tag);
            sol.HandleOnClick = OnTagClick;
            _tags.Add(sol);
        }
    }

    private void OnTagClick(Sol_LevelTag sol)
    {
        // A click while the popup is open only closes it, whichever tag was clicked.
        if (Tran_TagDes.gameObject.activeSelf)
        {
            CloseTagDes();
            return;
        }
        _currentClickTag = sol;
        Tran_TagDes.gameObject.SetActive(true);
        // Gives the clicked tag a canvas one sorting order above this page; CloseTagDes destroys
        // that canvas again.
        Util.SetCanvasSortingOrder(sol.gameObject, SortingOrder + 1, true);
        Txt_Tag.text = sol.Config.Name;
        Txt_TagDes.text = sol.Config.Des;

        // Aligns the popup's world x with the tag, then shifts it right by half its own rect
        // width. If the resulting anchored x is positive, it is clamped to -10 with y kept, so an
        // anchored x of 35 becomes -10.
        Tran_TagDesContent.position = new Vector3(sol.transform.position.x, Tran_TagDesContent.position.y, Tran_TagDesContent.position.z);
        float width = (Tran_TagDesContent as RectTransform).rect.width / 2;
        Tran_TagDesContent.localPosition = new Vector3(Tran_TagDesContent.localPosition.x + width, Tran_TagDesContent.localPosition.y, Tran_TagDesContent.localPosition.z);
        if ((Tran_TagDesContent as RectTransform).anchoredPosition.x > 0)
        {
            Vector2 anchoredPos = (Tran_TagDesContent as RectTransform).anchoredPosition;
            (Tran_TagDesContent as RectTransform).anchoredPosition = new Vector2(-10, anchoredPos.y);
        }
    }

    /// <summary>
    /// Can be called with no tag recorded: the popup is always hidden, and a tag canvas is
    /// destroyed only when one was added.
    /// </summary>
    private void CloseTagDes()
    {
        Tran_TagDes.gameObject.SetActive(false);
        if (_currentClickTag == null)
        {
            return;
        }
        Util.DestroyCanvas(_currentClickTag.gameObject);
        _currentClickTag = null;
    }

    /// <summary>
    /// Shows remaining over maximum, so CommitLimit 5 after 2 commits shows "3/5". A limit of -1 or
    /// the cheating flag shows the unlimited label instead.
    /// </summary>
    private void LoadCommitInfo()
    {
        int max = _levelConfig.CommitLimit;
        if (max == -1 || UserDataManager.instance.UserData.IsCheating)
        {
            Txt_CommitTimes.text = "无限次";
            return;
        }
        Txt_CommitTimes.text = $"{max - _commitTimes}/{max}";
    }

    private void LoadCurrentValueInfo()
    {
        // Builds one current-value widget from a value token and a '_' target token. For example,
        // "3" with "<color>_10" gives start 3 and target 10. A parse failure logs and returns
        // null, and a target token without '_' makes targetArr[1] throw.
        Sol_CurrentValue CreateSol(string valueStr, string targetStr)
        {
            if (!int.TryParse(valueStr, out var value))
            {
                LogUtil.LogError("初始值配置错误!数量不是整数!");
                return null;
            }
            string[] targetArr = targetStr.Split('_');
            ENumberColor color = BattleHelper.ConvertColor(targetArr[0]);
            if (!int.TryParse(targetArr[1], out var target))
            {
                LogUtil.LogError("目标配置错误!数量不是整数!");
                return null;
            }
            Sol_CurrentValue sol = Sol_CurrentValue.Initialization("Sol_CurrentValue", Tran_CurrentValue, true, true);

            sol.InitData(value, target, color, ENumberColor.DefaultColor);

            return sol;
        }

        Tran_CurrentValue.DestroyAllChild();
        string[] valueArr = _levelConfig.InitValue.Split('|');
        string[] targetArr = _levelConfig.Target.Split('|');
        if (valueArr.Length == 0)
        {
            LogUtil.LogError("初始值配置错误!空字段!");
            return;
        }
        if (targetArr.Length == 0)
        {
            LogUtil.LogError("目标配置错误!空字段!");
            return;
        }
        _value1 = CreateSol(valueArr[0], targetArr[0]);
        _value1.name = "Item_1";
        // With 双目标, the second token of each field feeds _value2 and the two widgets use text
        // positions 1 and 2; otherwise only the first tokens are read and position 0 is used.
        if (ContainsTag(EBattleTag.双目标))
        {
            _value2 = CreateSol(valueArr[1], targetArr[1]);
            _value2.name = "Item_2";
            _value1.LoadValueTextPos(1);
            _value2.LoadValueTextPos(2);
        }
        else
        {
            _value1.LoadValueTextPos(0);
        }
    }

    /// <summary>
    /// Linear search over _tags; with no tags, every rule tag counts as absent.
    /// </summary>
    private bool ContainsTag(EBattleTag battleTag)
    {
        return _tags.Exists(item => item.BattleTag == battleTag);
    }

    private void LoadClickNumbersInfo()
    {
        _clickNumbers.Clear();
        Tran_ClickNumbers.DestroyAllChild();
        // One button per '|' token; each token needs at least four '_'-separated parts for
        // Sol_ClickNumber.InitData.
        string[] numberStrArr = _levelConfig.Numbers.Split('|');
        foreach (string numberStr in numberStrArr)
        {
            Sol_ClickNumber sol = Sol_ClickNumber.Initialization("Sol_ClickNumber", Tran_ClickNumbers, true, true);
            sol.InitData(numberStr);
            sol.HandleOnClick = OnNumberClick;
            _clickNumbers.Add(sol);
        }
    }

    private void OnNumberClick(Sol_ClickNumber sol)
    {
        if (sol == null)
        {
            LogUtil.Log("点击数字失败,sol不能为null!");
            return;
        }
        LogUtil.Log($"点击数字,{sol.Data}");
        AddEnteredNumber(sol.Data);
    }

    /// <summary>
    /// Under 不能重复, the same ClickedNumberData object as the newest entry is rejected.
    /// ClickedNumberData overrides neither Equals nor ==, so this compares references. Otherwise
    /// the highlight moves to the new number before it is appended.
    /// </summary>
    private void AddEnteredNumber(ClickedNumberData data)
    {
        if (data == null)
        {
            LogUtil.Log("添加已点击数字失败,data不能为null!");
            return;
        }

        if (ContainsTag(EBattleTag.不能重复))
        {
            int count = _enteredNumbers.Count;
            if (count > 0 && _enteredNumbers[count - 1].Data.Data == data)
            {
                LogUtil.Log("点击了相同数字!");
                return;
            }
            HandleLastClickNumber(data);
        }
        Sol_EnteredNumber numberSol = Sol_EnteredNumber.Initialization("Sol_EnteredNumber", Tran_EnteredNumbers, true, true);
        // The index is the queue length before adding, so indices run 0, 1, 2, … in entry order;
        // undo and DoCalculate use its parity to pick a target.
        numberSol.InitData(new EnteredNumberData(data), _enteredNumbers.Count);
        _enteredNumbers.Add(numberSol);
        // Under 目标干扰, each entry adds one to a current value. With 双目标, an odd queue length after
        // adding (entry index 0, 2, …) bumps _value1 and an even length bumps _value2, so the
        // third entry (length 3) goes to _value1.
        if (ContainsTag(EBattleTag.目标干扰))
        {
            if (!ContainsTag(EBattleTag.双目标))
            {
                _value1.UpdateCurrentNumber(_value1.CurrentNumber + 1);
            }
            else
            {
                if (_enteredNumbers.Count % 2 == 1)
                {
                    _value1.UpdateCurrentNumber(_value1.CurrentNumber + 1);
                }
                else
                {
                    _value2.UpdateCurrentNumber(_value2.CurrentNumber + 1);
                }
            }
        }
        // Waits to the end of the frame before measuring, so the layout can include the new child
        // in the content width.
        StartCoroutine(IEDoEnteredAnimation(numberSol));
    }

    private void DoEnteredAnimation(Sol_EnteredNumber sol)
    {
        if (sol == null)
        {
            return;
        }
        int childCount = Tran_EnteredNumbers.childCount;
        if (childCount <= 0)
        {
            return;
        }

        GridLayoutGroup gridLayoutGroup = Tran_EnteredNumbers.GetComponent<GridLayoutGroup>();
        Vector2 cellSize = gridLayoutGroup.cellSize;
        Vector2 spacing = gridLayoutGroup.spacing;

        // Negative when the content is wider than the scroll view, otherwise clamped to 0. For
        // example, a 600-wide view with 800-wide content slides the content to x -200.
        float width = (Scrr_EnteredNumbers.transform as RectTransform).rect.width - (Tran_EnteredNumbers as RectTransform).rect.width;
        if (width > 0)
        {
            width = 0;
        }
        // Kills any running slide first, so consecutive entries do not tween anchored x against
        // each other.
        Tran_EnteredNumbers.DOKill(false);
        (Tran_EnteredNumbers as RectTransform).DOAnchorPosX(width, 0.4f);

        sol.DoInAnimation(null, SortingOrder);
    }

    /// <summary>
    /// 执行输入数字动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator IEDoEnteredAnimation(Sol_EnteredNumber sol)
    {
        yield return new WaitForEndOfFrame();
        DoEnteredAnimation(sol);
    }

    /// <summary>
    /// 撤销按钮点击事件
    /// </summary>
    private void OnUndoBtnClick()
    {
        //检查
        if (_levelConfig.UndoLimit != -1 && _undoTimes >= _levelConfig.UndoLimit)
        {
            // A limit of -1 means unlimited undos. Otherwise every successful undo counts,
            // including undos after a commit, because _undoTimes resets only in InitData.
            LogUtil.Log("撤销次数已达上限!");
            return;
        }
        if (_enteredNumbers.Count <= 0)
        {
            LogUtil.Log("已输入的数字个数为0!");
            return;
        }
        // Stops a pending slide, so it does not move the list after the entry is removed.
        Tran_EnteredNumbers.DOKill(false);
        int index = _enteredNumbers.Count - 1;
        Sol_EnteredNumber numberSol = _enteredNumbers[index];
        _enteredNumbers.RemoveAt(index);
        // Reverses the 目标干扰 bump made when this entry was added, choosing the target by the stored
        // Index parity: even goes to _value1, odd to _value2.
        if (ContainsTag(EBattleTag.目标干扰))
        {
            Sol_CurrentValue value;
            if (!ContainsTag(EBattleTag.双目标))
            {
                value = _value1;
            }
            else
            {
                if (numberSol.Index % 2 == 0)
                {
                    value = _value1;
                }
                else
                {
                    value = _value2;
                }
            }
            value.UpdateCurrentNumber(value.CurrentNumber - 1);
        }
        //检查并且设置上一个点击过的球
        if (_enteredNumbers.Count > 0)
        {
            // Moves the 不能重复 highlight to the new newest entry, or clears it when the queue is now
            // empty.
            HandleLastClickNumber(_enteredNumbers[_enteredNumbers.Count - 1].Data.Data);
        }
        else
        {
            HandleLastClickNumber(null);
        }
        numberSol.StopAnimation();
        Util.DestroyGameObject(numberSol.gameObject);
        _undoTimes++;
    }

    /// <summary>
    /// Acts only under 不能重复. Each button compares its Data with the given object by reference: the
    /// match gets the clicked sprite and line, the rest get the normal sprite, and null clears all
    /// of them.
    /// </summary>
    private void HandleLastClickNumber(ClickedNumberData data)
    {
        if (ContainsTag(EBattleTag.不能重复))
        {
            _clickNumbers.ForEach(item => item.OnLastClicked(item.Data == data));
        }
    }

    #endregion

    #region 交互

    /// <summary>
    /// 返回按钮点击事件
    /// </summary>
    private void OnBackBtnClick()
    {
        ReturnBack();
    }

    /// <summary>
    /// 点击提交按钮事件
    /// </summary>
    private void OnGoBtnClick()
    {
        // Refuses once the commit limit is used up; an empty queue is also rejected, and neither
        // case counts a commit.
        if (!CanCommit())
        {
            LogUtil.LogError("已经无法提交!");
            return;
        }
        if (_enteredNumbers == null || _enteredNumbers.Count <= 0)
        {
            LogUtil.Log("计算失败,已输入数字个数为0!!!");
            return;
        }
        // Clears the last-clicked highlight, since the queue is about to be consumed.
        HandleLastClickNumber(null);
        // Under 逆向, the queue is reversed and renumbered 0..n-1 so that parity-based target choice
        // follows the new order. For example, A0, B1, C2 becomes C0, B1, A2.
        if (ContainsTag(EBattleTag.逆向))
        {
            _enteredNumbers.Reverse();
            int count = _enteredNumbers.Count;
            for (int i = 0; i < count; i++)
            {
                _enteredNumbers[i].UpdateIndex(i);
            }
        }
        // Input stays blocked through the whole fly sequence; DoGameOverCheck unblocks it.
        UIController.instance.BlockInteract(true);
        // Grows by the size of each commit, so commits of 3 and then 4 entries give 7.
        _step += _enteredNumbers.Count;
        if (!ContainsTag(EBattleTag.逆向))
        {
            (Tran_EnteredNumbers as RectTransform).anchoredPosition = Vector3.zero;
        }
        else
        {
            // Under 逆向, the content starts at view width minus content width (capped at 0);
            // otherwise it starts at x 0.
            float width = (Scrr_EnteredNumbers.transform as RectTransform).rect.width - (Tran_EnteredNumbers as RectTransform).rect.width;
            width = width > 0 ? 0 : width;
            (Tran_EnteredNumbers as RectTransform).anchoredPosition = new Vector3(width, 0);
        }
        DoCalculate(DoGameOverCheck);
    }

    /// <summary>
    /// Drains the queue recursively. It takes the front entry and flies it to its target's text,
    /// and the animation callback applies the calculator and calls DoCalculate again. onComplete
    /// runs once, when the queue is empty, so entries apply one after another, each on the previous
    /// result.
    /// </summary>
    private void DoCalculate(System.Action onComplete)
    {
        LogUtil.Log("DoCalculate!!!");
        if (_enteredNumbers == null || _enteredNumbers.Count <= 0)
        {
            LogUtil.Log("计算完毕");
            onComplete?.Invoke();
            return;
        }

        Sol_EnteredNumber sol = _enteredNumbers[0];
        _enteredNumbers.RemoveAt(0);
        sol.StopAnimation();
        Sol_CurrentValue valueSol;
        if (!ContainsTag(EBattleTag.双目标))
        {
            valueSol = _value1;
        }
        else
        {
            // Under 双目标, even indices go to _value1 and odd indices to _value2.
            if (sol.Index % 2 == 0)
            {
                valueSol = _value1;
            }
            else
            {
                valueSol = _value2;
            }
        }
        sol.DoFlyAnimation(() =>
        {
            //1.获取当前数值
            double beforeNumber = valueSol.CurrentNumber;
            // Feeds the target's number from before this entry into the entry's calculator, then
            // writes the result and the entry's color back, so the next entry starts from this
            // result.
            double result = sol.Data.Data.Calculator.Calculate(beforeNumber);
            LogUtil.Log($"计算结果,number ={beforeNumber},result = {result},index = {sol.Index},{valueSol.gameObject.name},{sol.Data.Data}");
            valueSol.UpdateCurrentNumber(result, sol.Data.Data.ColorType);
            valueSol.DoValueScaleAnim();
            Util.DestroyGameObject(sol.gameObject);

            DoCalculate(onComplete);
        }, SortingOrder, valueSol.Txt_Current.transform);

        // Without 逆向, the content is set to one cell plus spacing to the right each step, so a
        // cell of 100 and spacing of 10 give x 110.
        if (!ContainsTag(EBattleTag.逆向))
        {
            GridLayoutGroup gridLayoutGroup = Tran_EnteredNumbers.GetComponent<GridLayoutGroup>();
            Vector2 cellSize = gridLayoutGroup.cellSize;
            Vector2 spacing = gridLayoutGroup.spacing;
            (Tran_EnteredNumbers as RectTransform).anchoredPosition = new Vector3(cellSize.x + spacing.x, 0);
        }
    }

    /// <summary>
    /// Runs after every entry is applied. Success needs IsSuccess from each active target. The
    /// commit is counted before CanCommit is asked, so a failing final allowed commit ends the
    /// game: with limit 3, the third failed commit makes the count 3 and CanCommit false.
    /// </summary>
    private void DoGameOverCheck()
    {
        UIController.instance.BlockInteract(false);
        LogUtil.Log("DoGameOverCheck!!!");
        bool success;
        if (!ContainsTag(EBattleTag.双目标))
        {
            success = _value1.IsSuccess();
        }
        else
        {
            success = _value1.IsSuccess() && _value2.IsSuccess();
        }
        _commitTimes++;

        if (success)
        {
            GameOver(success);
        }
        else
        {
            if (!CanCommit())
            {
                GameOver(false);
            }
        }

        // The counter label and the emptied entry list are refreshed whatever the outcome.
        LoadCommitInfo();
        ResetEnteredNumberInfo();
    }

    private void ResetEnteredNumberInfo()
    {
        _enteredNumbers.Clear();
        Tran_EnteredNumbers.DestroyAllChild();
    }

    /// <summary>
    /// True when CommitLimit is -1, when the cheating flag is set, or while fewer than CommitLimit
    /// commits have been made; limit 2 allows commits at counts 0 and 1.
    /// </summary>
    private bool CanCommit()
    {
        //无限制
        if (_levelConfig.CommitLimit == -1)
        {
            return true;
        }
        //作弊模式
        if (UserDataManager.instance.UserData.IsCheating)
        {
            return true;
        }
        //有限制
        if (_commitTimes < _levelConfig.CommitLimit)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 游戏结束
    /// </summary>
    /// <param name="success"></param>
    private void GameOver(bool success)
    {
        LogUtil.Log($"GameOver!!! success = {success}");
        // Blocks input for 0.5 seconds before the result window opens.
        _gameState = EGameState.GameOver;
        UIController.instance.BlockInteract(true);
        DOVirtual.DelayedCall(0.5f, () =>
        {
            UIController.instance.BlockInteract(false);
            if (success)
            {
                // Only a success stores progress, passing the level id, total steps and commit
                // count.
                UserDataManager.instance.UpdateLevelData(_levelConfig.Id, _step, _commitTimes);
                UIController.instance.ShowWindow(nameof(Page_BattleSuccess), new object[] { _step });
            }
            else
            {
                if (!ContainsTag(EBattleTag.双目标))
                {
                    // The failed window receives one current number per active target.
                    UIController.instance.ShowWindow(nameof(Page_BattleFailed), new object[] { _value1.CurrentNumber });
                }
                else
                {
                    UIController.instance.ShowWindow(nameof(Page_BattleFailed), new object[] { _value1.CurrentNumber, _value2.CurrentNumber });
                }
            }
        });
    }
    #endregion

    #region 消息事件
    private void OnReceiveRetryMsg(IMessage msg)
    {
        // Retry restarts the same id; next starts Id + 1, which StartGame refuses if that id is
        // missing or still locked.
        StartGame(_levelConfig.Id);
    }
    private void OnReceiveNextMsg(IMessage msg)
    {
        StartGame(_levelConfig.Id + 1);
    }
    #endregion

    protected override void OnRelease()
    {
        // Unregisters the handlers added in OnLoadedUIObj.
        MessageDispatcher.RemoveListener(DispatcherName.RETRY_GAME, OnReceiveRetryMsg);
        MessageDispatcher.RemoveListener(DispatcherName.START_NEXT, OnReceiveNextMsg);
    }

    /// <summary>
    /// Finds each widget at its fixed hierarchy path and then wires events. If a path is missing,
    /// Find returns null and the GetComponent call throws.
    /// </summary>
    protected override void OnAutoLoadedUIObj()
    {
        Btn_Back = transform.Find("SafePanel/TopLeft/Btn_Back").GetComponent<MyButton>();
        Txt_LevelId = transform.Find("SafePanel/TopLeft/Txt_LevelId").GetComponent<Text>();
        Tran_LevelTag = transform.Find("SafePanel/TopRight/Tran_LevelTag").GetComponent<Transform>();
        Tran_CurrentValue = transform.Find("SafePanel/Tran_CurrentValue").GetComponent<Transform>();
        Scrr_EnteredNumbers = transform.Find("SafePanel/Scrr_EnteredNumbers").GetComponent<ScrollRect>();
        Tran_EnteredNumbers = transform.Find("SafePanel/Scrr_EnteredNumbers/Tran_EnteredNumbers").GetComponent<Transform>();
        Tran_TempEnteredNumber = transform.Find("SafePanel/Tran_TempEnteredNumber").GetComponent<Transform>();
        Tran_ClickNumbers = transform.Find("SafePanel/Tran_ClickNumbers").GetComponent<Transform>();
        Btn_Go = transform.Find("SafePanel/Btn_Go").GetComponent<MyButton>();
        Txt_CommitTimes = transform.Find("SafePanel/Btn_Go/Txt_CommitTimes").GetComponent<Text>();
        Btn_Undo = transform.Find("SafePanel/Undo/Btn_Undo").GetComponent<MyButton>();
        Tran_TagDes = transform.Find("Tran_TagDes").GetComponent<Transform>();
        Btn_Shade_TagDes = transform.Find("Tran_TagDes/Btn_Shade_TagDes").GetComponent<MyButton>();
        Tran_TagDesContent = transform.Find("Tran_TagDes/SafePanel/TagDes/Tran_TagDesContent").GetComponent<Transform>();
        Txt_Tag = transform.Find("Tran_TagDes/SafePanel/TagDes/Tran_TagDesContent/Image/Txt_Tag").GetComponent<Text>();
        Txt_TagDes = transform.Find("Tran_TagDes/SafePanel/TagDes/Tran_TagDesContent/Txt_TagDes").GetComponent<Text>();
        OnLoadedUIObj();
    }

    protected override void OnAutoRelease()
    {
        // Message handlers are removed before the widget references are dropped.
        OnRelease();
        Btn_Back = null;
        Txt_LevelId = null;
        Tran_LevelTag = null;
        Tran_CurrentValue = null;
        Scrr_EnteredNumbers = null;
        Tran_EnteredNumbers = null;
        Tran_TempEnteredNumber = null;
        Tran_ClickNumbers = null;
        Btn_Go = null;
        Txt_CommitTimes = null;
        Btn_Undo = null;
        Tran_TagDes = null;
        Btn_Shade_TagDes = null;
        Tran_TagDesContent = null;
        Txt_Tag = null;
        Txt_TagDes = null;
    }

}

/// <summary>
/// 点击数据数据
/// </summary>
public class ClickedNumberData
{
    /// <summary>
    /// Holds one button's operator, color, integer operand, display text and a calculator built
    /// from the operator and operand.
    /// </summary>
    public readonly EOperatorType OperatorType;
    public readonly ENumberColor ColorType;
    public readonly int OperatorNumber;
    public readonly string OperatorNumberStr;
    public readonly CalculatorBase Calculator;

    public ClickedNumberData(EOperatorType operatorType, ENumberColor colorType, int operatorNumber, string operatorNumberStr)
    {
        OperatorType = operatorType;
        ColorType = colorType;
        OperatorNumber = operatorNumber;
        OperatorNumberStr = operatorNumberStr;
        // Chooses the calculator by operator; an operator other than the five handled here leaves
        // Calculator null.
        if (OperatorType == EOperatorType.Plus)
        {
            Calculator = new PlusCalculator(OperatorNumber);
            return;
        }
        if (OperatorType == EOperatorType.Subtract)
        {
            Calculator = new SubtractCalculator(OperatorNumber);
            return;
        }
        if (OperatorType == EOperatorType.Multiply)
        {
            Calculator = new MultiplyCalculator(OperatorNumber);
            return;
        }
        if (OperatorType == EOperatorType.Divide)
        {
            Calculator = new DivideCalculator(OperatorNumber);
            return;
        }
        if (OperatorType == EOperatorType.Pow)
        {
            Calculator = new PowCalculator(OperatorNumber);
            return;
        }
    }

    public override string ToString()
    {
        return $"{OperatorType},{ColorType},{OperatorNumber},{OperatorNumberStr}";
    }

}

/// <summary>
/// 可点击的数字
/// </summary>
public class Sol_ClickNumber : MonoBehaviour
{
    /// <summary>
    /// Set by Page_Battle to receive this widget when its button is clicked.
    /// </summary>
    public System.Action<Sol_ClickNumber> HandleOnClick;

    public Image Img_Frame;
    public Text Txt_Number;
    public Image Img_Line;

    public ClickedNumberData Data { get; private set; }
    /// <summary>
    /// Called by Initialization after the child references are bound; the last-clicked line starts
    /// hidden.
    /// </summary>
    void OnLoadedUIObj()
    {
        this.GetComponent<MyButton>().onClick.AddListener(() => HandleOnClick?.Invoke(this));
        Img_Line.gameObject.SetActive(false);
    }

    /// <summary>
    /// Expects at least four '_' parts: operator, integer operand, display text and color. For
    /// example, parts op, 5, "5", color give operand 5 shown as "5". Fewer parts throw
    /// IndexOutOfRangeException, and a non-integer operand logs and leaves Data unset.
    /// </summary>
    public void InitData(string str)
    {
        LogUtil.Log("加载点击按钮信息,str = " + str);
        string[] strArr = str.Split('_');
        string operatorStr = strArr[0];
        string numberStr = strArr[1];
        string numberToShow = strArr[2];
        string colorStr = strArr[3];
        if (!int.TryParse(numberStr, out var number))
        {
            LogUtil.LogError("数字加载错误，数字不是整数!");
            return;
        }
        ENumberColor color = BattleHelper.ConvertColor(colorStr);
        Data = new ClickedNumberData(BattleHelper.ConvertOperator(operatorStr), BattleHelper.ConvertColor(colorStr), number, numberToShow);
        LogUtil.Log($"生成点击数字数据,Data = {Data}");
        Txt_Number.text = numberToShow;
        SpriteLoader.instance.LoadSprite(Img_Frame, GetColorSpriteName(color));
    }

    /// <summary>
    /// Maps each color to its normal frame sprite name; a color not listed gives an empty name.
    /// </summary>
    private string GetColorSpriteName(ENumberColor colorType)
    {
        string spriteName = "";
        if (colorType == ENumberColor.Red)
        {
            spriteName = "frame_12";
        }
        else if (colorType == ENumberColor.Yellow)
        {
            spriteName = "frame_13";
        }
        else if (colorType == ENumberColor.Blue)
        {
            spriteName = "frame_14";
        }
        else if (colorType == ENumberColor.Green)
        {
            spriteName = "frame_15";
        }
        else if (colorType == ENumberColor.Orange)
        {
            spriteName = "frame_16";
        }
        else if (colorType == ENumberColor.Purple)
        {
            spriteName = "frame_17";
        }
        else if (colorType == ENumberColor.DefaultColor)
        {
            spriteName = "frame_11";
        }
        return spriteName;
    }


    /// <summary>
    /// 当最后一个点击触发
    /// </summary>
    /// <param name="isTrue"></param>
    public void OnLastClicked(bool isTrue)
    {
        // Switches between the clicked and normal frame of the same color, and shows the line only
        // in the clicked state.
        string spriteName = isTrue ? GetClickedColorSpriteName(Data.ColorType) : GetColorSpriteName(Data.ColorType);
        SpriteLoader.instance.LoadSprite(Img_Frame, spriteName);
        Img_Line.gameObject.SetActive(isTrue);
    }

    /// <summary>
    /// Clicked-state counterpart of GetColorSpriteName; a color not listed gives an empty name.
    /// </summary>
    private string GetClickedColorSpriteName(ENumberColor colorType)
    {
        string spriteName = "";
        if (colorType == ENumberColor.Red)
        {
            spriteName = "frame_19";
        }
        else if (colorType == ENumberColor.Yellow)
        {
            spriteName = "frame_20";
        }
        else if (colorType == ENumberColor.Blue)
        {
            spriteName = "frame_21";
        }
        else if (colorType == ENumberColor.Green)
        {
            spriteName = "frame_22";
        }
        else if (colorType == ENumberColor.Orange)
        {
            spriteName = "frame_23";
        }
        else if (colorType == ENumberColor.Purple)
        {
            spriteName = "frame_24";
        }
        else if (colorType == ENumberColor.DefaultColor)
        {
            spriteName = "frame_18";
        }
        return spriteName;
    }

    /// <summary>
    /// Loads the prefab by asset name and instantiates it. When a parent is given, it parents it
    /// and optionally resets local position and scale. It then adds this component and binds the
    /// children by name before wiring the click.
    /// </summary>
    public static Sol_ClickNumber Initialization(string assetName, Transform parent = null, bool setFormatTransformInfo = true, bool active = true)
    {
        GameObject obj = ResourceManager.instance.LoadAsset<GameObject>(assetName);
        obj = GameObject.Instantiate(obj);
        if (parent != null)
        {
            obj.transform.SetParent(parent);
            if (setFormatTransformInfo)
            {
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
            }
        }
        obj.gameObject.SetActive(active);
        Sol_ClickNumber sol = obj.AddComponent<Sol_ClickNumber>();
        sol.Img_Frame = obj.transform.Find("Img_Frame").GetComponent<Image>();
        sol.Txt_Number = obj.transform.Find("Txt_Number").GetComponent<Text>();
        sol.Img_Line = obj.transform.Find("Img_Line").GetComponent<Image>();
        sol.OnLoadedUIObj();
        return sol;
    }
}

/// <summary>
/// 战斗数据
/// </summary>
public class BattleItemData
{
    /// <summary>
    /// Pairs a target number with a color; ToString prints both, separated by a comma.
    /// </summary>
    public readonly double TargetNumber;
    public readonly ENumberColor ColorType;

    public BattleItemData(double targetNumber, ENumberColor colorType)
    {
        TargetNumber = targetNumber;
        ColorType = colorType;
    }

    public override string ToString()
    {
        return $"{TargetNumber},{ColorType}";
    }
}
