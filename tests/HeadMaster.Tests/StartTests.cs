/*
 * Tests the start program end to end. Each test drives the scene with text commands through
 * `_game.Run` ("call", "click", "type", "wait") and checks what is on screen with `Shows`, `Look`
 * and `Text`. It also reads and changes the `StageManager`, `GameControl`, `TimeManager` and
 * `ConfManager` singletons directly. `Restart` rebuilds the scene so that save slots (which live
 * under `PlayerPrefs` keys such as Data1) and settings can be checked across restarts. `Saved`
 * turns the stage's school, event queue, trigger producer and date into one canonical string, so a
 * loaded game can be compared with the one that was saved.
 */
using System;
using System.Collections;
using System.Linq;
using HeadMaster.Base;
using HeadMaster.Conf;
using Play;
using UnityEngine;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// Start screen, save slots, new school, tutorial, header, calendar, saving and settings,
    /// played through the start program's scene and commands.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// xUnit makes a new instance of this class for each test, so every Fact starts with its
        /// own Game.
        /// </summary>
        readonly Game _game = new Game();

        // A restart of the program: the scene is built again over the same saves.
        static void Restart()
        {
            // The host is reset before the scene is built, and the rebuilt scene is then run for
            // `Commands.FramesAfter` frames before any test looks at it.
            Host.Reset();
            Scene.Build();
            Commands.Frames(Commands.FramesAfter);
        }

        /// <summary>
        /// Reads a header label by its path under ShowControl, for example `Header("DayText")`
        /// reads "ShowControl/DayText".
        /// </summary>
        string Header(string field)
        {
            return _game.Text("ShowControl/" + field);
        }

        // 存档的内容：学校、事件队列、触发器和日期（表的键按序排列，字典的次序不算）
        static string Saved()
        {
            StageManager stage = StageManager.Instance;
            // Date holds `TimeManager.EncodeTime()` rather than separate year, month and day
            // fields, so a date mismatch shows up as a changed string.
            Hashtable table = new Hashtable
            {
                ["school"] = stage.SchoolInfo.Pack(),
                ["eventmgr"] = stage.EventManager.Pack(),
                ["eventpdr"] = stage.EventProducer.Pack(),
                ["date"] = stage.TimeManager.EncodeTime(),
            };
            // The JSON round trip turns the packed objects into plain Hashtable, ArrayList and
            // scalar values, which is what `Sorted` walks.
            return Sorted(MiniJson.jsonDecode(MiniJson.jsonEncode(table)));
        }

        /// <summary>
        /// Renders a decoded JSON value as a string. Hashtable keys are sorted ordinally at every
        /// depth, while list items keep their order, so a table whose contents are b=1 and a=[2,3]
        /// renders as "{a:[2,3],b:1}". A null value renders as "null".
        /// </summary>
        static string Sorted(object value)
        {
            if (value is Hashtable table)
                return "{" + string.Join(",", table.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, StringComparer.Ordinal).Select(k => k + ":" + Sorted(table[k]))) + "}";
            if (value is ArrayList list)
                return "[" + string.Join(",", list.Cast<object>().Select(Sorted)) + "]";
            return value == null ? "null" : value.ToString();
        }

        /// <summary>
        /// Opens the menu, then the system panel, and only then calls the named handler, so that
        /// `Menu("OnSaveClick")` makes three calls in that order.
        /// </summary>
        void Menu(string click)
        {
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSystemClick");
            _game.Run("call HandleControl." + click);
        }

        [Fact]
        public void StartOpensTheSlots_QuitEndsTheProgram()
        {
            // No save screen exists before Start is clicked. After the click, the empty slots
            // offer only a create button.
            Assert.False(_game.Shows("SaveControl {SaveControl}"));
            _game.Run("call StartManager.OnStartClick");
            Assert.True(_game.Shows("Slot1/CreateButton [button]") && _game.Shows("Slot3/CreateButton [button]"));
            // 没有服务器的回复：“更多游戏”一直不出现
            _game.Run("wait 1");
            Assert.False(_game.Shows("MoreButton"));
            // Exit does not close any window here; it only sets `Host.QuitRequested`.
            _game.Run("call StartManager.OnExitClick");
            Assert.True(Host.QuitRequested);
        }

        [Fact]
        public void Slots_ContinueReopenDelete_EachConfirmedOrCancelled()
        {
            // `NewSchool` fills slot 1. The later checks show that a new school begins on year 1,
            // month 7, day 1.
            _game.NewSchool("甲中学");
            _game.Settle();
            Menu("OnSaveClick");
            Menu("OnExitClick");
            _game.Run("call StartManager.OnStartClick");
            Assert.True(_game.Shows("Slot1/NameText \"甲中学\"") && _game.Shows("Slot1/DateText \"1年7月1日\""));
            Assert.True(_game.Shows("Slot2/CreateButton [button]"));

            _game.Run("click Slot1/ReopenButton");
            // Reopen and Delete each ask for confirmation with the school name in the text. Cancel
            // closes the dialog and leaves the slot untouched.
            Assert.True(_game.Shows("NContentText \"确认重开甲中学存档吗？\""));
            _game.Run("click NCancelButton");
            Assert.False(_game.Shows("NextPanel"));
            _game.Run("click Slot1/DeleteButton");
            Assert.True(_game.Shows("NContentText \"确认删除甲中学存档吗？\""));
            _game.Run("click NCancelButton");
            Assert.True(_game.Shows("Slot1/ContinueButton [button]"));

            _game.Run("click Slot1/ContinueButton");
            Assert.True(_game.Shows("ShowControl/NameText \"甲中学\"") && !_game.Shows("SaveControl {SaveControl}"));
            Menu("OnExitClick");
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/ReopenButton");
            _game.Run("click NConfirmButton");
            Assert.True(_game.Shows("CreatePanel {CreateManager}"));
            // Confirming Reopen clears slot 1 before the new name is even entered, so the create
            // panel opens with no data in that slot.
            Assert.Null(GameControl.Instance.DataManager.Get(1));
            _game.Run("type NameInput 乙中学");
            _game.Run("call CreateManager.OnConfirmClick");
            // Each click advances the tutorial until the stage leaves the Guide state, after which
            // the school can be saved.
            while (StageManager.Instance.State == StageState.Guide)
                _game.Run("call GuideControl.OnButtonClick");
            _game.Settle();
            Menu("OnSaveClick");
            Menu("OnExitClick");

            _game.Run("call StartManager.OnStartClick");
            Assert.True(_game.Shows("Slot1/NameText \"乙中学\""));
            _game.Run("click Slot1/DeleteButton");
            _game.Run("click NConfirmButton");
            // After a confirmed delete, slot 1 is back to a create button and the save screen
            // stays open.
            Assert.True(_game.Shows("Slot1/CreateButton [button]") && !_game.Shows("Slot1/NameText") && !_game.Shows("NextPanel"));
            Assert.True(_game.Shows("SaveControl {SaveControl}"));
        }

        [Fact]
        public void Slot_WhoseDataCannotBeRead_ShowsTheWarning()
        {
            _game.NewSchool("甲中学");
            _game.Settle();
            Menu("OnSaveClick");
            Restart();
            // The slot-1 data is overwritten after the restart, so the slot still offers Continue
            // but its stored text no longer loads.
            PlayerPrefs.SetString("Data1", "损坏的存档");
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/ContinueButton");
            // A failed load shows the warning and stays on the save screen, and no StageManager
            // object appears.
            Assert.True(_game.Shows("WarnPanel") && _game.Shows("SaveControl {SaveControl}") && !_game.Shows("StageManager"));
            _game.Run("click WConfirmButton");
            Assert.False(_game.Shows("WarnPanel"));
        }

        [Fact]
        public void NewSchool_StartsUnderTheEnteredName()
        {
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot2/CreateButton");
            _game.Run("type NameInput 旧名字");
            _game.Run("call CreateManager.OnBackClick");
            Assert.True(_game.Shows("StartPanel {StartManager}") && !_game.Shows("CreatePanel"));
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot2/CreateButton");
            Assert.True(_game.Shows("NameInput [input] \"\""));
            _game.Run("type NameInput 实验中学");
            // 没有配图片时，图片跑马灯不会卡住画面
            GameControl.Instance.StagePanel.GetComponent<ImageControl>().ShowSprites = new Sprite[0];
            Assert.True(_game.Ends("call CreateManager.OnConfirmClick"));
            Assert.Equal("实验中学", StageManager.Instance.SchoolInfo.Name);
            Assert.Equal("实验中学", Header("NameText"));
            // The school was created from slot 2, so the current save ident is 2.
            Assert.Equal(2, GameControl.Instance.DataManager.GetIdent());
        }

        [Fact]
        public void Tutorial_ShowsEveryStep_ClickCompletesTheLine_EndGrantsMoneyAndArea()
        {
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/CreateButton");
            _game.Run("type NameInput 实验中学");
            _game.Run("call CreateManager.OnConfirmClick");
            // Money and area are captured before the tutorial so that its reward can be checked as
            // a difference.
            long money = StageManager.Instance.SchoolInfo.Money;
            int area = StageManager.Instance.SchoolInfo.Area;
            // GuideMsgs is read with keys 1 through Count, and each message takes the school name
            // as `{0}`.
            int steps = ConfManager.Instance.GuideMsgs.Count;
            for (int i = 1; i <= steps; i++)
            {
                string line = string.Format(ConfManager.Instance.GuideMsgs[i].msg, "实验中学");
                // 正在打字：只显示一部分
                Assert.False(_game.Shows("TalkText \"" + line + "\""));
                // On the last step, waiting three seconds lets the typing finish by itself. On
                // every other step, one click completes the line at once.
                if (i == steps)
                    _game.Run("wait 3");
                else
                    _game.Run("call GuideControl.OnButtonClick");
                Assert.True(_game.Shows("TalkText \"" + line + "\""));
                Assert.Equal(StageState.Guide, StageManager.Instance.State);
                // A second click moves to the next step, and after the last step it ends the
                // tutorial.
                _game.Run("call GuideControl.OnButtonClick");
            }
            Assert.False(_game.Shows("GuideControl"));
            // The tutorial's end adds exactly `MoneyInit` and `AreaInit` from `SchoolParams`.
            Assert.Equal(money + ConfManager.Instance.SchoolParams["MoneyInit"], StageManager.Instance.SchoolInfo.Money);
            Assert.Equal(area + ConfManager.Instance.SchoolParams["AreaInit"], StageManager.Instance.SchoolInfo.Area);
            Assert.NotEqual(StageState.Guide, StageManager.Instance.State);
        }

        [Fact]
        public void Header_ShowsDateMoneyLevelCounts_AndQueuedTickerMessagesFirst()
        {
            _game.NewSchool("实验中学");
            var school = StageManager.Instance.SchoolInfo;
            Assert.Equal(("1", "7", "1"), (Header("YearText"), Header("MonthText"), Header("DayText")));
            Assert.Equal(CommonTool.ValueToCStr(school.Money), Header("MoneyText"));
            // The school label is the level name followed by the prestige in full-width brackets,
            // for example a prestige of 5 gives "name（5）".
            Assert.Equal(ConfManager.Instance.SchoolLevels[school.Level].name + "（" + school.Prestige + "）", Header("SchoolText"));
            Assert.Equal(school.TeacherInfo.TotalCount + "人", Header("TeacherText"));
            Assert.Equal("0人", Header("StudentText"));

            // 录取报名的学生：人数和资金跟着变
            _game.Settle();
            // Up to ten rounds of 1.1 seconds each, admitting applicants whenever the popup offers
            // "录取", until at least one student is enrolled.
            for (int i = 0; i < 10 && school.StudentInfo.TotalCount1 == 0; i++)
            {
                _game.Run("wait 1.1");
                if (_game.Shows("PopupPanel/RightButton/Child0 \"录取\""))
                    _game.Run("click PopupPanel/RightButton");
                _game.Settle();
            }
            Assert.NotEqual(0, school.StudentInfo.TotalCount1);
            Assert.Equal(school.StudentInfo.TotalCount1 + "人", Header("StudentText"));
            Assert.Equal(CommonTool.ValueToCStr(school.Money), Header("MoneyText"));
            Assert.Equal(StageManager.Instance.TimeManager.CurrentDay.ToString(), Header("DayText"));

            // 排队的消息先于配置的消息滚动
            StageManager.Instance.ShowControl.AppendPrompt("校长请注意", 1);
            // Waits up to 100 × 0.1 s, that is 10 seconds, for the ticker to move off its current
            // text. The next text must be the appended message.
            string shown = Header("PromptObj");
            for (int i = 0; i < 100 && Header("PromptObj") == shown; i++)
                _game.Run("wait 0.1");
            Assert.Equal("校长请注意", Header("PromptObj"));

            // 配置的消息都不显示时，滚动也不会卡住
            foreach (PromptMsg msg in ConfManager.Instance.PromptMsgs)
                msg.show = 0;
            // With every configured message hidden, a 30-second wait must still end.
            Assert.True(_game.Ends("wait 30"));
        }

        [Fact]
        public void Days_PassAtTheChosenSpeed_StopForPopupMenuAndTutorial_AutosaveOnDayOne()
        {
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/CreateButton");
            _game.Run("type NameInput 实验中学");
            _game.Run("call CreateManager.OnConfirmClick");
            TimeManager time = StageManager.Instance.TimeManager;
            _game.Run("wait 2");
            // The calendar does not advance while the tutorial is running.
            Assert.Equal(1, time.CurrentDay);
            while (StageManager.Instance.State == StageState.Guide)
                _game.Run("call GuideControl.OnButtonClick");
            // After the tutorial, a popup is open and the day stays at 1 while it is shown.
            Assert.Equal(StageState.Popup, StageManager.Instance.State);
            _game.Run("wait 2");
            Assert.Equal(1, time.CurrentDay);
            _game.Settle();

            // `Init(year, month, day)` puts the calendar on a known date, so each following timing
            // check starts from a fresh day.
            time.Init(1, 7, 1);
            _game.Run("call HandleControl.OnMenuClick");
            // The first `OnMenuClick` opens the menu, and the day stays put. The second closes it,
            // and the day then turns after 0.8 to 1.1 seconds at normal speed.
            _game.Run("wait 2");
            Assert.Equal(1, time.CurrentDay);
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("wait 0.8");
            Assert.Equal(1, time.CurrentDay);
            _game.Run("wait 0.3");
            Assert.Equal(2, time.CurrentDay);
            Assert.Equal("2", Header("DayText"));

            _game.Settle();
            time.Init(1, 7, 2);
            GameControl.Instance.SetSpeed(2);
            // At speed 2, the day turns after 0.4 to 0.55 seconds, half the normal interval.
            _game.Run("wait 0.4");
            Assert.Equal(2, time.CurrentDay);
            _game.Run("wait 0.15");
            Assert.Equal(3, time.CurrentDay);

            // 8月1日：自动存档，存下当天排队的事件
            _game.Settle();
            time.Init(1, 7, 31);
            // Speed 2 is still in effect, so 0.55 seconds takes the date from 7/31 to 8/1, which
            // writes the autosave.
            _game.Run("wait 0.55");
            Assert.Equal((8, 1), (time.CurrentMonth, time.CurrentDay));
            // Keeps the popup title line that was shown on 8/1, to check that loading the autosave
            // restores the same queued event.
            string popup = _game.Look().Split('\n').First(l => l.Contains("PopupPanel/TitleText"));
            _game.Settle();
            Menu("OnExitClick");
            _game.Run("call StartManager.OnStartClick");
            Assert.True(_game.Shows("AutoPanel/NameText \"实验中学\"") && _game.Shows("AutoPanel/DateText \"1年8月1日\""));
            _game.Run("click AutoPanel/ContinueButton");
            Assert.Equal((8, 1), (time.CurrentMonth, time.CurrentDay));
            Assert.True(_game.Shows(popup));
            // Loading from the autosave panel keeps the save ident at slot 1.
            Assert.Equal(1, GameControl.Instance.DataManager.GetIdent());

            // 关掉自动存档：9月1日不再存
            _game.Settle();
            Menu("OnSetupClick");
            _game.Run("call SetupControl.SaveOpenClick");
            _game.Run("call SetupControl.OnCloseClick");
            _game.Run("call HandleControl.OnMenuClick");
            time.Init(1, 8, 31);
            _game.Run("wait 0.55");
            Assert.Equal((9, 1), (time.CurrentMonth, time.CurrentDay));
            // The stored autosave still holds month 8, so reaching 9/1 wrote nothing.
            Assert.Equal(8, GameControl.Instance.DataManager.GetAuto().Month);

            // 12月31日之后是下一年的1月1日
            _game.Settle();
            time.Init(1, 12, 31);
            _game.Run("wait 0.55");
            Assert.Equal((2, 1, 1), (time.CurrentYear, time.CurrentMonth, time.CurrentDay));
        }

        [Fact]
        public void MenuSave_LoadedAfterRestart_GivesBackTheSameSchoolDateAndEvents()
        {
            _game.NewSchool("实验中学");
            _game.Settle();
            // Three rounds of waiting and admitting give the save some students and queued events
            // to compare.
            for (int i = 0; i < 3; i++)
            {
                _game.Run("wait 1.1");
                if (_game.Shows("PopupPanel/RightButton/Child0 \"录取\""))
                    _game.Run("click PopupPanel/RightButton");
                _game.Settle();
            }
            Menu("OnSaveClick");
            string saved = Saved();
            // Header lines other than PromptObj are compared, since the ticker text moves on by
            // itself.
            string header = string.Join("\n", _game.Look().Split('\n').Where(l => l.Contains("ShowControl/") && !l.Contains("PromptObj")));
            Restart();
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/ContinueButton");
            Assert.Equal(header, string.Join("\n", _game.Look().Split('\n').Where(l => l.Contains("ShowControl/") && !l.Contains("PromptObj"))));
            // The school, events, triggers and date from `Saved` must match exactly after the
            // restart and load.
            Assert.Equal(saved, Saved());
        }

        [Fact]
        public void Settings_SpeedAutosaveMusicAndSound_KeptAcrossRestarts()
        {
            _game.NewSchool("实验中学");
            _game.Settle();
            Menu("OnSetupClick");
            // 没有购买加速：显示说明文字而不是速度按钮
            Assert.True(_game.Shows("SetupControl/SpeedText") && !_game.Shows("SpeedPanel"));
            // All three toggles start in their open state, and each Open click below turns one
            // setting off.
            Assert.True(_game.Shows("SetupControl/SaveOpenBtn") && _game.Shows("SetupControl/MusicOpenBtn") && _game.Shows("SetupControl/EffctOpenBtn"));
            _game.Run("call SetupControl.SaveOpenClick");
            _game.Run("call SoundControl.MusicOpenClick");
            _game.Run("call SoundControl.EffctOpenClick");
            GameControl.Instance.SetSpeed(2);
            Restart();
            // Speed 2 and autosave off both survive the restart.
            Assert.Equal((2, false), (GameControl.Instance.GameSpeed, GameControl.Instance.AutoSave));
            _game.Run("call StartManager.OnStartClick");
            _game.Run("click Slot1/CreateButton");
            _game.Run("call CreateManager.OnConfirmClick");
            while (StageManager.Instance.State == StageState.Guide)
                _game.Run("call GuideControl.OnButtonClick");
            _game.Settle();
            // 新的日历按存下的速度走：半秒一天
            _game.Date(1, 7, 1);
            _game.Run("wait 0.55");
            Assert.Equal(2, StageManager.Instance.TimeManager.CurrentDay);
            _game.Settle();
            Menu("OnSetupClick");
            // The panel now shows the close variants for all three settings. Clicking them turns
            // the settings back on, and after another restart the open buttons are active again.
            Assert.True(_game.Shows("SetupControl/SaveCloseBtn") && _game.Shows("SetupControl/MusicCloseBtn") && _game.Shows("SetupControl/EffctCloseBtn"));
            _game.Run("call SetupControl.SaveCloseClick");
            _game.Run("call SoundControl.MusicCloseClick");
            _game.Run("call SoundControl.EffctCloseClick");
            Restart();
            SoundControl sound = SoundControl.Instance;
            Assert.True(GameControl.Instance.AutoSave && sound.MusicOpenBtn.activeSelf && sound.EffctOpenBtn.activeSelf);
        }
    }
}
