/*
 * The game played from the city page on through the host's typed commands, one test a flow, then
 * the battle rules and the save's level queries they rest on.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityStandIn;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Path prefix of the battle page's safe panel; the click commands below append a child path to
    /// it.
    /// </summary>
    private const string Battle = "Page_Battle/SafePanel/";
    /// <summary>
    /// Go commits the entered cards and Undo takes back the last one entered, as the tests below
    /// show.
    /// </summary>
    private const string Go = "click " + Battle + "Btn_Go";
    private const string Undo = "click " + Battle + "Undo/Btn_Undo";
    /// <summary>
    /// Grid path of the golden-finger panel; its children are typed into or clicked once the
    /// panel's content is opened.
    /// </summary>
    private const string Finger = "Permanent_GoldenFinger/Tran_Content/Items/Grid/";
    /// <summary>
    /// The save the game reads; tests set and check passed levels and records through it, outside
    /// the pages.
    /// </summary>
    private static UserDataManager Data => UserDataManager.instance;

    /// <summary>The show output on one line, " | " between the objects.</summary>
    private static string Shown() => string.Join(" | ", Run("show").Split('\n').Select(l => l.Trim()));

    /// <summary>
    /// Runs pattern over the whole show output joined on one line, maps each match through pick and
    /// joins the results with spaces, so no match gives "" and the order is the order shown; for
    /// example "Txt_LevelId text=\"2\" | Tran_Lock" read by Levels becomes "2Lock".
    /// </summary>
    private static string Matches(string pattern, System.Func<Match, string> pick) =>
        string.Join(" ", Regex.Matches(Shown(), pattern).Select(pick));

    /// <summary>Difficulties shown, a locked one with "*".</summary>
    private static string Difficulties() =>
        Matches(@"Sol_Difficulty\(Clone\) \[button\] \| Txt_Difficulty text=""(.+?)""( \| Tran_Lock)?", m => m.Groups[1].Value + (m.Groups[2].Success ? "*" : ""));

    /// <summary>Levels shown with their state, e.g. "1Passed 2Current 3Lock".</summary>
    private static string Levels() => Matches(@"Txt_LevelId text=""(\d+)"" \| Tran_(\w+)", m => m.Groups[1].Value + m.Groups[2].Value);

    /// <summary>
    /// Numbers of the entered cards in the order entered, e.g. "×2 +2"; empty when nothing is
    /// entered.
    /// </summary>
    private static string Entered() => Matches(@"Sol_EnteredNumber\(Clone\) \| Tran_Content \| Img_Frame sprite=\w+ \| Txt_Number text=""(.+?)""", m => m.Groups[1].Value);

    /// <summary>The cards marked as entered last: their frame and number.</summary>
    private static string Marked() => Matches(@"Img_Frame sprite=(\w+) \| Txt_Number text=""([^""]*)"" \| Img_Line", m => m.Groups[1].Value + m.Groups[2].Value);

    /// <summary>The current values shown, "current/target" each.</summary>
    private static string Values() => Matches(@"Txt_Target text=""(.+?)"" \| Current \| Txt_Current text=""(.+?)""", m => m.Groups[2].Value + "/" + m.Groups[1].Value);

    /// <summary>
    /// Text of the commits left, e.g. "3/3", or the cheat-mode text when commits are unlimited.
    /// </summary>
    private static string Commits() => Matches(@"Txt_CommitTimes text=""(.+?)""", m => m.Groups[1].Value);

    /// <summary>
    /// Starts from the city page; difficulty is 1-based and becomes the 0-based index of the
    /// difficulty row, so a list opens only when that difficulty is unlocked.
    /// </summary>
    private static void OpenDifficulty(int difficulty)
    {
        Do("click Page_City/SafePanel/Btn_StartGame");
        Do($"click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[{difficulty - 1}]");
    }

    /// <summary>Opens a level from the city; the levels run three to a difficulty.</summary>
    private static void OpenLevel(int id)
    {
        // Levels 1–3 map to difficulty 1, 4–6 to 2 and 7–9 to 3: for id 5, (5 + 2) / 3 = 2 in
        // integer division.
        OpenDifficulty((id + 2) / 3);
        // The place within that difficulty's list: id 5 gives (5 - 1) % 3 = 1, the second entry.
        Do($"click Page_LevelList/SafePanel/Scrr_Levels/Tran_Levels/Sol_Level(Clone)[{(id - 1) % 3}]");
    }

    /// <summary>Clicks cards by their place in the row.</summary>
    private static void Enter(params int[] cards)
    {
        // Indexes are 0-based places in the card row; the same index twice clicks one card twice,
        // which a no-repeat level refuses.
        foreach (var card in cards) Do($"click {Battle}Tran_ClickNumbers/Sol_ClickNumber(Clone)[{card}]", 0.5f);
    }

    /// <summary>
    /// Sets the passed count after starting and before the list opens; passing id - 1 makes level
    /// id the current one, while the default 0 opens only level 1.
    /// </summary>
    private void StartAt(int id, int passed = 0)
    {
        StartGame();
        Data.SetMaxPassedLevelId(passed);
        OpenLevel(id);
    }

    // City → difficulties.
    [Fact]
    public void StartGameShowsTheDifficultiesWithTheirLocksAndBackReturnsToTheCity()
    {
        StartGame();
        Do("click Page_City/SafePanel/Btn_StartGame");
        Assert.Equal("简单 普通* 困难*", Difficulties());
        Assert.DoesNotContain("Img_Cheating", Shown());
        // Do returns the host's reply: a locked difficulty still takes the click, but no level
        // list opens.
        Assert.Equal("clicked Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[1]",
            Do("click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[1]"));
        Assert.DoesNotContain("Page_LevelList", Shown());
        Do("click Page_DifficultyChoose/SafePanel/TopLeft/Btn_Back");
        Assert.DoesNotContain("Page_DifficultyChoose", Shown());
        Assert.Contains("Page_City | SafePanel | Btn_Music", Shown());
    }

    // Difficulty → level list → battle.
    [Fact]
    public void LevelListShowsTheStatesAndOpensOnlyAnUnlockedLevel()
    {
        StartGame();
        OpenDifficulty(1);
        // With nothing passed, only level 1 is current and the other two are locked.
        Assert.Equal("1Current 2Lock 3Lock", Levels());
        // Clicking the locked second level leaves the battle page closed.
        Do("click Page_LevelList/SafePanel/Scrr_Levels/Tran_Levels/Sol_Level(Clone)[1]");
        Assert.DoesNotContain("Page_Battle", Shown());
        Do("click Page_LevelList/SafePanel/Scrr_Levels/Tran_Levels/Sol_Level(Clone)[0]");
        Assert.Contains("Txt_LevelId text=\"第1关\"", Shown());
        // Back from the battle returns to the level list, whose states are unchanged.
        Do("click " + Battle + "TopLeft/Btn_Back");
        Assert.DoesNotContain("Page_Battle", Shown());
        Assert.Equal("1Current 2Lock 3Lock", Levels());
    }

    // A won battle, then Retry, Next and Home.
    [Fact]
    public void WinningRecordsTheLevelUnlocksTheNextAndSuccessButtonsWork()
    {
        StartAt(1);
        var shown = Shown();
        Assert.Contains("Txt_LevelId text=\"第1关\"", shown);
        Assert.Contains("Sol_LevelTag(Clone) [button] | Txt_Tag text=\"基础\"", shown);
        // Card 0 shows +2 and card 1 shows ×2; the number text before the first clicked button
        // belongs to card 0.
        Assert.Contains("Txt_Number text=\"+2\" | Sol_ClickNumber(Clone) [button] | Img_Frame sprite=frame_11 | Txt_Number text=\"×2\"", shown);
        Assert.Equal("1/5", Values());
        Assert.Equal("3/3", Commits());

        // Card 1 then card 0 enters ×2 then +2; two undos empty the entry.
        Enter(1, 0);
        Assert.Equal("×2 +2", Entered());
        Do(Undo);
        Do(Undo);
        Assert.Equal("", Entered());
        // Two +2 cards take 1 → 3 → 5; Run(Go) returns at once, so the steps below watch the value
        // rise one card at a time: still 1 at 0.2 s, 3 by 0.4 s and 5 by 0.7 s.
        Enter(0, 0);
        Run(Go);
        Player.RunFor(0.2f);
        Assert.Equal("1/5", Values());
        Player.RunFor(0.2f);
        Assert.Equal("3/5", Values());
        Player.RunFor(0.3f);
        Assert.Equal("5/5", Values());
        Player.RunFor(1.5f);
        // After the last card the success page shows the two steps taken.
        Assert.Contains("Page_BattleSuccess | Img_Shade sprite=none | SafePanel | Txt_Step text=\"2\"", Shown());
        // Records are keyed by level id: level 1 is kept with 2 steps in 1 commit.
        var level = Data.UserData.LevelDatas[1];
        Assert.Equal((1, 2, 1), (level.Id, level.StepCount, level.CommitCount));
        Assert.Equal("1Passed 2Current 3Lock", Levels());

        // Retry restarts the same level with its start value, full commits and nothing entered.
        Do("click Page_BattleSuccess/SafePanel/Btn_Retry");
        Assert.DoesNotContain("Page_BattleSuccess", Shown());
        Assert.Equal(("1/5", "3/3", ""), (Values(), Commits(), Entered()));
        Enter(0, 0);
        Do(Go, 2);
        // Next opens level 2, with its own start, target and two commits.
        Do("click Page_BattleSuccess/SafePanel/Btn_Next");
        Assert.Contains("Txt_LevelId text=\"第2关\"", Shown());
        Assert.Equal(("3/20", "2/2"), (Values(), Commits()));
        Enter(0, 1);
        Do(Go, 2);
        Assert.Equal("1Passed 2Passed 3Current", Levels());
        // Home leaves only the permanent golden-finger root beside the city page.
        Do("click Page_BattleSuccess/SafePanel/Btn_Home");
        Assert.Equal("RootCanvas | Permanent_GoldenFinger | Page_City | SafePanel | Btn_Music [button] sprite=btn_5 | Btn_StartGame [button] | Btn_FunnyBtns [button]", Shown());
    }

    // A lost battle shows the values reached, in one row or, with two targets, in two.
    [Theory]
    [InlineData(1, "1|1|1", "3/3 2/3 1/3 0/3", "1:8")]
    [InlineData(7, "01|01", "2/2 1/2 0/2", "2:8 3:12")]
    public void LosingShowsTheValuesReachedAndFailedButtonsWork(int id, string commits, string texts, string rows)
    {
        // Passing id - 1 levels makes level id current and open.
        StartAt(id, id - 1);
        var start = Values();
        // Makes every commit the data gives, collects the commit text before and after each, then
        // checks the values reached on the failed page.
        void Lose()
        {
            var shownTexts = Commits();
            // Each "|"-separated group is one commit and each digit a card index, so "01" enters
            // cards 0 then 1; c - '0' turns the digit char into its number.
            foreach (var cards in commits.Split('|'))
            {
                Enter(cards.Select(c => c - '0').ToArray());
                Do(Go, 2);
                shownTexts += " " + Commits();
            }
            Assert.Equal(texts, shownTexts);
            // For level 1, "1|1|1" is three ×2 commits, 1 → 2 → 4 → 8, short of 5, so the commits
            // count 3/3 down to 0/3 and the failed page lists one row, Txt_Step_1 with 8; level
            // 7's two targets list two rows.
            Assert.Equal(rows, Matches(@"Txt_Step_(\d) text=""(.+?)""", m => m.Groups[1].Value + ":" + m.Groups[2].Value));
        }
        Lose();
        Do("click Page_BattleFailed/SafePanel/Btn_Retry");
        Assert.DoesNotContain("Page_BattleFailed", Shown());
        // Retry restores the values the level started with.
        Assert.Equal(start, Values());
        Lose();
        Do("click Page_BattleFailed/SafePanel/Btn_Home");
        Assert.DoesNotContain("Page_Battle", Shown());
        Assert.Contains("Page_City", Shown());
        // A lost level leaves no record in the save.
        Assert.DoesNotContain(id, Data.UserData.LevelDatas.Keys);
    }

    // The tag rules, and a tag's description.
    [Fact]
    public void ReversedLevelAppliesTheCardsLastFirst()
    {
        // Level 4 is opened with three passed; cards 0 and 1 enter +3 then ×2.
        StartAt(4, 3);
        Enter(0, 1);
        Assert.Equal("+3 ×2", Entered());
        Run(Go);
        // Partway the value is 8, which is ×2 applied before +3, since 8 + 3 = 11; in entry order
        // the +3 would come first.
        Player.RunFor(0.35f);
        Assert.Equal("8/11", Values());
        Player.RunFor(1.5f);
        Assert.Equal("11/11", Values());
        Assert.Contains("Page_BattleSuccess", Shown());
        Assert.DoesNotContain("Page_BattleFailed", Shown());
    }

    [Fact]
    public void TwoTargetsTakeTheCardsInTurnAndBothAreNeeded()
    {
        StartAt(7, 6);
        // Level 7 has two targets, each with its own current value.
        Assert.Equal("2/10 3/12", Values());
        // Consistent with card 0 adding 3: it moves the first target 2 → 5 when entered first and,
        // in the next commit, the second target 9 → 12 when entered second, so a commit's cards go
        // to the targets in turn.
        Enter(0, 2);
        Do(Go, 2);
        Assert.Equal("5/10 9/12", Values());
        Enter(1, 0);
        Do(Go, 2);
        Assert.Equal("10/10 12/12", Values());
        // Success comes only once both targets are met; after the first commit neither is.
        Assert.Contains("Page_BattleSuccess", Shown());
    }

    [Fact]
    public void NoRepeatRefusesTheSameCardTwiceAndMarksTheLast()
    {
        StartAt(5, 4);
        // The second click on card 0 is refused: only one ×2 is entered, and it carries the
        // frame_18 mark as the last.
        Enter(0, 0);
        Assert.Equal(("×2", "frame_18×2"), (Entered(), Marked()));
        Enter(1);
        Assert.Equal(("×2 +2", "frame_18+2"), (Entered(), Marked()));
        // Undo moves the mark back to the card entered before, and off when nothing is left.
        Do(Undo);
        Assert.Equal(("×2", "frame_18×2"), (Entered(), Marked()));
        Do(Undo);
        Assert.Equal(("", ""), (Entered(), Marked()));
        // Alternating cards is accepted; applying +2, ×2, +2, ×2 in order reaches 16 from 1: 3, 6,
        // 8, 16.
        Enter(1, 0, 1, 0);
        Run(Go);
        // Committing clears the last-entered mark at once.
        Assert.Equal("", Marked());
        Player.RunFor(2);
        Assert.Equal("16/16", Values());
        Assert.Contains("Page_BattleSuccess", Shown());
    }

    [Fact]
    public void TargetInterferenceMovesTheValueByOnePerCardAndBackOnUndo()
    {
        StartAt(6, 5);
        // Entering alone moves the shown value, 3 after the first card and 4 after the second;
        // undo takes one step back.
        Enter(0);
        Assert.Equal("3/9", Values());
        Enter(1);
        Assert.Equal("4/9", Values());
        Do(Undo);
        Assert.Equal("3/9", Values());
        Enter(1);
        Do(Go, 2);
        Assert.Equal("9/9", Values());
        Assert.Contains("Page_BattleSuccess", Shown());
    }

    [Fact]
    public void TagButtonOpensItsDescriptionAndTheShadeClosesIt()
    {
        StartAt(9, 8);
        // Tag index 2 opens its name and description in Tran_TagDes.
        Do("click " + Battle + "TopRight/Tran_LevelTag/Sol_LevelTag(Clone)[2]");
        Assert.Contains("Txt_Tag text=\"不能重复\" | Txt_TagDes text=\"同一个数字不能连续输入两次。\"", Shown());
        // The shade closes the description; clicking a tag while its description is open closes it
        // too, as the last two clicks show.
        Do("click Page_Battle/Tran_TagDes/Btn_Shade_TagDes");
        Assert.DoesNotContain("Tran_TagDes", Shown());
        Do("click " + Battle + "TopRight/Tran_LevelTag/Sol_LevelTag(Clone)[0]");
        Assert.Contains("Txt_Tag text=\"双目标\"", Shown());
        Do("click " + Battle + "TopRight/Tran_LevelTag/Sol_LevelTag(Clone)[0]");
        Assert.DoesNotContain("Tran_TagDes", Shown());
    }

    // The fun page: supporters and the cheat switch.
    [Fact]
    public void FunnyPageListsDonorsAndCheatModeGivesUnlimitedCommitsUntilSwitchedOff()
    {
        StartGame();
        Do("click Page_City/SafePanel/Btn_FunnyBtns");
        // The fun page starts with cheat mode off.
        Assert.Contains("Txt_Cheating text=\"作弊模式:关\"", Shown());
        Do("click Page_FunnyBtns/SafePanel/Btn_Donate");
        Assert.Equal("50 20 10 5", Matches(@"Txt_Donate text=""(.+?)""", m => m.Groups[1].Value));
        Do("click Page_Donate/SafePanel/Btn_Back");
        Do("click Page_FunnyBtns/SafePanel/Btn_Cheating");
        Assert.Contains("Txt_Cheating text=\"作弊模式:开\"", Shown());
        // Switching cheat mode on raises AdsCount to 1 and switching it off below raises it to 2,
        // so each switch counts.
        Assert.Equal((true, 1), (Data.UserData.IsCheating, Data.UserData.AdsCount));
        Do("click Page_FunnyBtns/SafePanel/TopLeft/Btn_Back");

        OpenLevel(1);
        // Cheat mode replaces the commit count with its unlimited text.
        Assert.Equal("无限次", Commits());
        // Four ×2 commits take 1 to 16, past the target of 5, and no failed page opens.
        for (var i = 0; i < 4; i++)
        {
            Enter(1);
            Do(Go, 2);
        }
        Assert.Equal("16/5", Values());
        Assert.DoesNotContain("Page_BattleFailed", Shown());
        Do("click " + Battle + "TopLeft/Btn_Back");
        Do("click Page_LevelList/SafePanel/TopLeft/Btn_Back");
        Do("click Page_City/SafePanel/Btn_StartGame");
        // The difficulty page shows Img_Cheating while cheat mode is on; it is absent when off.
        Assert.Contains("Img_Cheating", Shown());
        Do("click Page_DifficultyChoose/SafePanel/TopLeft/Btn_Back");

        Do("click Page_City/SafePanel/Btn_FunnyBtns");
        Do("click Page_FunnyBtns/SafePanel/Btn_Cheating");
        Assert.Contains("Txt_Cheating text=\"作弊模式:关\"", Shown());
        Assert.Equal((false, 2), (Data.UserData.IsCheating, Data.UserData.AdsCount));
    }

    // The golden finger.
    [Fact]
    public void GoldenFingerSetsPassedLevelsKeepsTheDeviceIdAndDeletesTheSave()
    {
        StartGame();
        Do("click Page_City/SafePanel/Btn_StartGame");
        // The golden finger's button stays hidden until "tap 4".
        Assert.DoesNotContain("Permanent_GoldenFinger | Btn_Close", Shown());
        Do("tap 4");
        Assert.Contains("Permanent_GoldenFinger | Btn_Close [button] | Txt_Close text=\"打开\"", Shown());
        // Btn_Close toggles the panel's content, its text switching between the open and the close
        // label.
        Do("click Permanent_GoldenFinger/Btn_Close");
        Assert.Contains("Txt_Close text=\"关闭\" | Tran_Content", Shown());
        // Typing 4 sets the max passed level, which unlocks the second difficulty and makes level
        // 5 current.
        Do($"type {Finger}param/Ipt_MaxPassedLevel 4");
        Assert.Equal(4, Data.GetMaxPassedLevelId());
        Assert.Equal("简单 普通 困难*", Difficulties());
        Do("click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[1]");
        Assert.Equal("4Passed 5Current 6Lock", Levels());
        // Typed text becomes MemoryHelper's temporary device id.
        Do($"type {Finger}param/Ipt_ChangeTempDeviceId temp-7");
        Assert.Equal("temp-7", MemoryHelper.GetTempDeviceId());
        Do("click Permanent_GoldenFinger/Btn_Close");
        Assert.DoesNotContain("Tran_Content", Shown());
        Do("click Permanent_GoldenFinger/Btn_Close");

        // Deleting empties the level records and opens a tips page; its button quits, but only on
        // the following frame.
        Do($"click {Finger}Btn_DeleteArchive");
        Assert.Empty(Data.UserData.LevelDatas);
        Assert.Contains("Permanent_Tips", Shown());
        Run("click Permanent_Tips/Tran_OneBtn/Btn_Center");
        Assert.False(Player.IsQuit);
        Player.RunFrame(1f / 60f);
        Assert.True(Player.IsQuit);
        // The save read back holds the empty records.
        Assert.Contains("\"LevelDatas\": {}", FileHelper.ReadStringFromFile(PathTool.UserDataPath, true));
    }

    // The save across a restart.
    [Fact]
    public void PassedLevelsCheatModeAndAdCountSurviveARestart()
    {
        string Saved() => FileHelper.ReadStringFromFile(PathTool.UserDataPath, true);
        // No save exists before the first start; StartGame writes one with empty records.
        Assert.False(File.Exists(Path.Combine(SaveFolder, "UserData.bytes")));
        StartGame();
        Assert.Contains("\"LevelDatas\": {}", Saved());
        OpenLevel(1);
        Enter(0, 0);
        // Winning writes the record to the save at once.
        Do(Go, 4);
        Assert.Contains("\"StepCount\": 2", Saved());
        // The plain file text lacks the field names that the FileHelper read shows, so the file is
        // stored in another form than this JSON.
        Assert.DoesNotContain("StepCount", File.ReadAllText(PathTool.UserDataPath));
        Do("click Page_BattleSuccess/SafePanel/Btn_Home");
        Do("click Page_City/SafePanel/Btn_FunnyBtns");
        // Run returns before cheat mode lands, so frames are stepped until IsCheating turns true.
        Run("click Page_FunnyBtns/SafePanel/Btn_Cheating");
        while (!Data.UserData.IsCheating) Player.RunFrame(1f / 60f);
        // The changed flag is not written yet; the quit command saves it within one frame.
        Assert.Contains("\"IsCheating\": false", Saved());
        Run("quit");
        Player.RunFrame(1f / 60f);
        Assert.Contains("\"IsCheating\": true", Saved());

        // Reset and a new start load the save: cheat mode, ad count and level 1's pass come back,
        // and UserId is the device's unique identifier.
        Player.Reset();
        StartGame();
        Assert.Equal((true, 1), (Data.UserData.IsCheating, Data.UserData.AdsCount));
        Assert.Equal(UnityEngine.SystemInfo.deviceUniqueIdentifier, Data.UserData.UserId);
        Do("click Page_City/SafePanel/Btn_StartGame");
        Assert.Contains("Img_Cheating", Shown());
        Do("click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[0]");
        Assert.Equal("1Passed 2Current 3Lock", Levels());
    }

    // The rules the flows above rest on.
    [Theory]
    [InlineData(1, "")]
    [InlineData(2, "+2")]
    [InlineData(4, "+3 +3")]
    public void UndoStopsAtTheLevelsLimitAndPressesWithNothingEnteredCountForNothing(int id, string left)
    {
        // Undo and Go with nothing entered leave the commit count as it was.
        StartAt(id, id - 1);
        var commits = Commits();
        Do(Undo);
        Do(Go);
        Assert.Equal(commits, Commits());
        // Four clicks of card 0, then four undos: level 1 lets all four be undone, level 2 three
        // and level 4 two, leaving what the data gives.
        Enter(0, 0, 0, 0);
        for (var i = 0; i < 4; i++) Do(Undo, 0.2f);
        Assert.Equal(left, Entered());
    }

    [Theory]
    [InlineData(2, "简单 普通* 困难*", 1, "1Passed 2Passed 3Current")]
    [InlineData(3, "简单 普通 困难*", 2, "4Current 5Lock 6Lock")]
    [InlineData(9, "简单 普通 困难", 3, "7Passed 8Passed 9Passed")]
    public void ListsShowDifficultiesAndLevelsByTheLevelsPassed(int passed, string difficulties, int open, string levels)
    {
        // Difficulties unlock by passed levels: 2 passed keeps the second locked, 3 unlocks it
        // with level 4 current, 9 unlocks all and shows every level passed.
        StartGame();
        Data.SetMaxPassedLevelId(passed);
        Do("click Page_City/SafePanel/Btn_StartGame");
        Assert.Equal(difficulties, Difficulties());
        Do($"click Page_DifficultyChoose/SafePanel/Tran_Difficulties/Sol_Difficulty(Clone)[{open - 1}]");
        Assert.Equal(levels, Levels());
    }

    [Theory]
    [InlineData(-3, 0, 1, false)]
    [InlineData(0, 0, 1, false)]
    [InlineData(4, 4, 5, false)]
    [InlineData(9, 9, 9, true)]
    [InlineData(20, 9, 9, true)]
    public void PassedLevelsAreClampedToTheTableAndTheLevelQueriesFollow(int set, int passed, int maxUnlocked, bool all)
    {
        StartGame();
        // The value is clamped to 0..9, so -3 gives 0 and 20 gives 9, and a record is made for
        // each level from 1 up to it.
        Data.SetMaxPassedLevelId(set);
        Assert.Equal(Enumerable.Range(1, passed), Data.UserData.LevelDatas.Keys.OrderBy(k => k));
        // GetMaxUnlockLevelId is passed + 1 up to 9: 0 gives 1, 4 gives 5 and 9 stays 9; all
        // levels count as passed only at 9.
        Assert.Equal((passed, maxUnlocked, all), (Data.GetMaxPassedLevelId(), Data.GetMaxUnlockLevelId(), Data.CheckIsAllLevelPassed()));
        Assert.Equal((passed > 0, false), (Data.CheckIsLevelPass(passed), Data.CheckIsLevelPass(passed + 1)));
        // The level right after the passed count counts as unlocked, even 10 when all 9 are
        // passed, and two past as locked.
        Assert.Equal((true, false), (Data.CheckIsLevelUnlock(passed + 1), Data.CheckIsLevelUnlock(passed + 2)));
    }

    [Theory]
    [InlineData(5, 4, 5, 3)]
    [InlineData(9, 1, 7, 1)]
    [InlineData(7, 3, 7, 3)]
    public void PassingALevelAgainKeepsTheLowerCounts(int steps, int commits, int keptSteps, int keptCommits)
    {
        StartGame();
        // Level 2 is first recorded with 7 steps and 3 commits; a second pass keeps the lower
        // value of each count on its own, so 9 steps in 1 commit keeps 7 and 1.
        Data.UpdateLevelData(2, 7, 3);
        Data.UpdateLevelData(2, steps, commits);
        var level = Data.UserData.LevelDatas[2];
        Assert.Equal((1, 2, keptSteps, keptCommits), (Data.UserData.LevelDatas.Count, level.Id, level.StepCount, level.CommitCount));
    }
}
