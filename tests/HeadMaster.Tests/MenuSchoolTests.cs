/*
 * Each test gets its own Game: a fresh save folder and a rebuilt scene. It opens a school from the
 * start screen and works the in-game menu through play's command lines ("call", "click", "type",
 * "pick", "wait"). Each result is checked twice: in the shown text, read through Look, Text and
 * Count, and in the school's own data, read through StageManager.Instance.SchoolInfo. Open is the
 * starting point for time to run. Play, Term and Pass then move the calendar with Game.Until,
 * which answers whatever popups the random days bring. Every screen is reached the same way: the
 * menu first, then its school part, then the screen. Each screen is closed and the menu toggled
 * again before time is moved on.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using HeadMaster.Data;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The in-game menu and its school screens (status, prestige, points, repute, clubs, policies,
    /// past years, budget, achievements), played through the start program's scene.
    /// </summary>
    public class MenuSchoolTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test starts from
        /// its own Game and shares no state with the others.
        /// </summary>
        readonly Game _game = new Game();

        /// <summary>
        /// Read anew on each use rather than kept, so it always points at the school of the scene
        /// the current Game built.
        /// </summary>
        SchoolInfo School { get { return StageManager.Instance.SchoolInfo; } }

        /// <summary>
        /// Counts the rows of a shown list. The first row appears as "row/Child0" and later ones as
        /// "row#2/Child0", "row#3/Child0" and so on. Matching only each row's Child0 counts every
        /// row once.
        /// </summary>
        int Count(string row)
        {
            // The escape is needed because row names such as "AchieveItem(Clone)" contain
            // parentheses. The trailing space after Child0 keeps it from also matching deeper
            // paths such as Child0/….
            return Regex.Matches(_game.Look(), "/" + Regex.Escape(row) + "(#\\d+)?/Child0 ").Count;
        }

        // A new school in its first enrolment, the default plan confirmed, other popups answered: time runs.
        void Open()
        {
            _game.NewSchool("实验中学");
            _game.Enrolment();
            // The plan screen from Enrolment is confirmed exactly as it opens, so the school
            // starts with the default enrolment plan.
            _game.Run("call EnrollControl.OnConfirmClick");
            // Settle asserts nothing. It polls at most 50 steps of 0.1 s, so a test may go on even
            // if something is still open.
            _game.Settle();
        }

        // Days pass until done: bills paid, students admitted, other popups acknowledged or declined, each course plan filled.
        void Play(Func<bool> done, int steps = 400)
        {
            // "新生报名" is passed as a title to take, so that popup gets its rightmost button. The
            // whole look is the failure message when done never holds within steps days.
            Assert.True(_game.Until(done, steps, 1, "新生报名"), _game.Look());
        }

        // The first term begins (plans made, fees in): clubs can change.
        void Term(int year)
        {
            _game.Date(year, 8, 31);
            // Both conditions are needed. Teach shows the term has begun, and Work means no popup
            // or paused menu stands in the way of the next click.
            Play(() => School.Teach && StageManager.Instance.State == StageState.Work);
        }

        // Two standard labs through the build screen: 96万.
        void Build()
        {
            long money = School.Money;
            // Menu, hardware part, build screen. The fourth kind's row opens the build form, where
            // level 1 and a count of 2 are chosen.
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnHardwareClick");
            _game.Run("call HandleControl.OnHbuildClick");
            _game.Run("click HbuildItem(Clone)#4/Child3");
            _game.Run("pick CLevelDrop 1");
            _game.Run("type CCountInput 2");
            _game.Run("click CConfirmButton");
            _game.Run("call HbuildControl.OnCloseClick");
            // 960000 is two labs at 480000 each. After Open's 1,000,000, this leaves 40000 (or
            // 20000 once a 20000 policy is bought), low enough for the money checks that follow.
            Assert.Equal(money - 960000, School.Money);
        }

        [Fact]
        public void MenuPausesTimeWhileOpenBringsBackItsPanelsAndExitsHome()
        {
            Open();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            // The day is read with the school screen open from the menu, so three seconds of
            // waiting must leave it unchanged and the state Pause.
            int day = School.TimeManager.CurrentDay;
            _game.Run("wait 3");
            Assert.Equal(StageState.Pause, StageManager.Instance.State);
            Assert.Equal(day, School.TimeManager.CurrentDay);

            // A screen hides the menu; closing it brings back the same panels.
            // A new school has no achievements: the prompt stands in for the list.
            _game.Run("call HandleControl.OnAchieveClick");
            AchieveControl achieve = StageManager.Instance.GetComponent<HandleControl>().AchieveControl;
            Assert.True(achieve.PromptText.gameObject.activeSelf && !achieve.ListControl.gameObject.activeSelf);
            // The achievements screen hides the menu panel; closing it (next step) must show the
            // school panel again, not the top menu.
            Assert.DoesNotContain("MenuPanel [shown]", _game.Look());
            _game.Run("call AchieveControl.OnCloseClick");
            Assert.Contains("SchoolPanel [shown]", _game.Look());

            // A second menu click closes the menu: the state returns to Work and two seconds of
            // waiting move the day on.
            _game.Run("call HandleControl.OnMenuClick");
            Assert.DoesNotContain("SchoolPanel [shown]", _game.Look());
            Assert.Equal(StageState.Work, StageManager.Instance.State);
            _game.Run("wait 2");
            Assert.NotEqual(day, School.TimeManager.CurrentDay);

            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSystemClick");
            // Exiting through the system part goes back to the start screen, and the in-game
            // HandleControl is gone from the scene.
            _game.Run("call HandleControl.OnExitClick");
            string look = _game.Look();
            Assert.Contains("{StartManager}", look);
            Assert.DoesNotContain("{HandleControl}", look);
        }

        [Fact]
        public void AchievementsListMedalsThenStoriesThenContestsEachWithItsCount()
        {
            Open();
            // Speed 10 lets the months up to the December medal pass within Play's 400 steps.
            GameControl.Instance.SetSpeed(10);
            // The class skipped its enrolment: ten maths pupils join it.
            Pass(1, 8, 31);
            StudentInfo si = School.StudentInfo;
            si.AppendStudent(1, 1, StudentSkill.Math, 10);
            // Music and art skill are raised too, so the songs contest story and the art medal can
            // be won alongside the maths contest.
            si.AddSkill((int)StudentSkill.Music, 10);
            si.AddSkill((int)StudentSkill.Art, 10);
            School.TeacherInfo.AppendTeachers(1, (int)StudentSkill.Math, 30);
            // The maths contest (10/10-11/20), a story (11/15) and a medal (12/15).
            _game.Date(1, 10, 9);
            // Waits until one medal of kind 2 is recorded and no popup is open, so the menu clicks
            // below are not swallowed by a popup.
            Play(() => si.MedalData.GetCount(2) == 1 && StageManager.Instance.State == StageState.Work);
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnAchieveClick");
            // Three rows in a fixed order: the medal (艺术之星, count 1), then the story, then the
            // contest, whose count is the school's total for contest 1.
            Assert.Equal(3, Count("AchieveItem(Clone)"));
            Assert.Equal("艺术之星", _game.Text("AchieveItem(Clone)/Child1"));
            Assert.Equal("1", _game.Text("AchieveItem(Clone)/Child2"));
            Assert.Equal("校园歌手大赛夺冠", _game.Text("AchieveItem(Clone)#2/Child1"));
            Assert.Equal("3", _game.Text("AchieveItem(Clone)#3/Child0"));
            Assert.Equal("全国中学生数学联赛一等奖", _game.Text("AchieveItem(Clone)#3/Child1"));
            Assert.Equal(si.GetTotalCtest(1).ToString(), _game.Text("AchieveItem(Clone)#3/Child2"));
        }

        [Fact]
        public void StatusListsPrestigeAndPointsAndBuysReputeWithinTheCap()
        {
            Open();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnDetailClick");
            Assert.Equal("实验中学", _game.Text("StatusControl/NameText"));
            Assert.Equal(School.Prestige.ToString(), _game.Text("StatusControl/PrestigeText"));

            _game.Run("call StatusControl.OnPrestigeClick");
            Assert.Equal(6, Count("PrestigeItem(Clone)"));
            Assert.Equal("社会知名度", _game.Text("PrestigeItem(Clone)#6/Child0"));
            _game.Run("call PrestigeControl.OnCloseClick");
            _game.Run("call StatusControl.OnPointClick");
            Assert.Equal(6, Count("PointItem(Clone)"));
            _game.Run("call PointControl.OnCloseClick");

            // 100 points up to the next repute level at 1000 each: at most 10万, typed in 万.
            _game.Run("call StatusControl.OnSpreadClick");
            // From the comment above: 100 points × 1000 = 100000, shown as 10.0万.
            Assert.Equal("最大10.0万", _game.Text("SpreadControl/UseExtra"));
            _game.Run("call SpreadControl.OnConfirmClick");
            Assert.Equal("请先输入金额！", _game.Text("SpreadControl/PromptText"));
            _game.Run("type UseInput 11");
            _game.Run("call SpreadControl.OnConfirmClick");
            // 11万 is above the 10万 cap. A negative amount (-5) gets the same prompt as an empty
            // input, and neither changes repute.
            Assert.Equal("金额超过最大限制！", _game.Text("SpreadControl/PromptText"));
            _game.Run("type UseInput -5");
            _game.Run("call SpreadControl.OnConfirmClick");
            Assert.Equal("请先输入金额！", _game.Text("SpreadControl/PromptText"));
            Assert.Equal(0, School.Repute);
            _game.Run("type UseInput 5");
            _game.Run("call SpreadControl.OnConfirmClick");
            // 5万 is typed, so 50000 is charged: 1,000,000 − 50000 = 950000. At 1000 per point that
            // is 50 repute, shown as "50（默默无闻）", and the screen closes itself.
            Assert.Equal(950000, School.Money);
            Assert.DoesNotContain("{SpreadControl}", _game.Look());
            Assert.Equal("50（默默无闻）", _game.Text("StatusControl/ReputeText"));
            Assert.Equal(School.Prestige.ToString(), _game.Text("StatusControl/PrestigeText"));
        }

        [Fact]
        public void ClubsAreFoundedAndDisbandedOnlyInTermAndAtTheirLevel()
        {
            Open();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnCorporClick");
            Assert.Equal(4, Count("CorporItem(Clone)"));
            _game.Run("click CorporItem(Clone)/Child3");
            // Outside a term, founding is refused with a prompt that must be dismissed before the
            // next click.
            Assert.Equal("只有在学期中才能进行此操作！", _game.Text("PromptPanel/ContentText"));
            _game.Run("click PromptPanel/MiddleButton");
            _game.Run("call CorporControl.OnCloseClick");
            _game.Run("call HandleControl.OnMenuClick");

            Term(1);
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnCorporClick");
            _game.Run("click CorporItem(Clone)#3/Child3");
            // The third club needs a higher level than the new school has; the first two are
            // founded, each through its confirm prompt's right button.
            Assert.Equal("等级不足", _game.Text("PromptPanel/TitleText"));
            _game.Run("click PromptPanel/MiddleButton");
            _game.Run("click CorporItem(Clone)/Child3");
            _game.Run("click PromptPanel/RightButton");
            _game.Run("click CorporItem(Clone)#2/Child3");
            _game.Run("click PromptPanel/RightButton");
            Assert.True(School.CorporInfo.HasExist(1) && School.CorporInfo.HasExist(2) && !School.CorporInfo.HasExist(3));
            Assert.Equal("解散", _game.Text("CorporItem(Clone)/Child3/Child0"));
            Assert.Equal("0.3", _game.Text("CorporControl/ChangeText"));

            _game.Run("click CorporItem(Clone)/Child3");
            Assert.False(School.CorporInfo.HasExist(1));
            Assert.Equal("成立", _game.Text("CorporItem(Clone)/Child3/Child0"));
            Assert.Equal("0.0", _game.Text("CorporControl/ChangeText"));
        }

        [Fact]
        public void PoliciesTurnOnForTheirCostAndOffAgainAndNeedTheMoney()
        {
            Open();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnPolicyClick");
            Assert.Equal(4, Count("PolicyItem(Clone)"));
            _game.Run("click PolicyItem(Clone)/Child2");
            _game.Run("click PromptPanel/RightButton");
            // The first row's policy costs 20000 (1,000,000 → 980000). It switches policy 2 on and
            // policy 1 off; policy 1 is the one that comes back when 2 is cancelled.
            Assert.Equal(980000, School.Money);
            Assert.True(School.PolicyInfo.HasExist(2) && !School.PolicyInfo.HasExist(1));
            Assert.Equal("取消", _game.Text("PolicyItem(Clone)/Child2/Child0"));
            // Cancelling is immediate, with no prompt, and brings policy 1 back.
            _game.Run("click PolicyItem(Clone)/Child2");
            Assert.True(!School.PolicyInfo.HasExist(2) && School.PolicyInfo.HasExist(1));
            Assert.Equal("实行", _game.Text("PolicyItem(Clone)/Child2/Child0"));
            _game.Run("call PolicyControl.OnCloseClick");
            _game.Run("call HandleControl.OnMenuClick");
            // 期满的政策和手动取消的一样，换回默认政策
            School.PolicyInfo.SetPolicy(4, 2);
            // Up to 20 days are allowed for policy 4's set term to run out; the default it falls
            // back to is policy 3.
            Assert.True(_game.Until(() => !School.PolicyInfo.HasExist(4), 20, 1));
            Assert.True(School.PolicyInfo.HasExist(3));

            // After Build, money is 980000 − 960000 = 20000. The fourth row's policy must then be
            // refused with 学校资金不足, and nothing is charged.
            Build();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnPolicyClick");
            _game.Run("click PolicyItem(Clone)#4/Child2");
            _game.Run("click PromptPanel/RightButton");
            Assert.Equal("学校资金不足！", _game.Text("PromptPanel/PromptText"));
            Assert.False(School.PolicyInfo.HasExist(30001));
            Assert.Equal(20000, School.Money);
        }

        // Two classes admitted (years 1 and 2) and moved up to the first term of year 3, at speed 10.
        void Years()
        {
            Open();
            GameControl.Instance.SetSpeed(10);
            // Time first runs until August, so each dated Pass below starts from a state with the
            // enrolment popups already behind.
            Play(() => School.TimeManager.CurrentMonth == 8);
            Pass(1, 8, 31);
            Pass(2, 6, 30);
            Pass(3, 8, 31);
        }

        // From the date to the first term's start.
        void Pass(int y, int m, int d)
        {
            _game.Date(y, m, d);
            // Month 9 with Teach and Work marks the first day of term with nothing open.
            Play(() => School.TimeManager.CurrentMonth == 9 && School.Teach && StageManager.Instance.State == StageState.Work);
        }

        string Past()
        {
            // The snapshot is taken while the past-years screen is open. Screen and menu are then
            // closed so the next Pass can run time again.
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnPastClick");
            string look = _game.Look();
            _game.Run("call PastControl.OnCloseClick");
            _game.Run("call HandleControl.OnMenuClick");
            return look;
        }

        [Fact]
        public void PastYearsListEachGraduatedClassOnceItIsThreeYearsOld()
        {
            Years();
            PastControl past = StageManager.Instance.GetComponent<HandleControl>().PastControl;
            // In year 3 no class has left yet: there are no rows, and the prompt stands in for the
            // list.
            Assert.DoesNotContain("PastItem", Past());
            Assert.True(past.PromptText.gameObject.activeSelf);

            // Class 1 leaves without its exam; class 2 still in its third year is not listed.
            Pass(4, 8, 31);
            Assert.Single(Regex.Matches(Past(), "PastItem\\(Clone\\)(#\\d+)?/Child0 "));
            Assert.False(past.PromptText.gameObject.activeSelf);

            // Class 2 sits the entrance exam and leaves: listed newest first, each with its own results.
            Pass(5, 6, 6);
            HTestData exam = School.StudentInfo.HisDict[2].HTestData;
            // rate(n) adds the admissions at levels 1..n, then takes the share of all class-2
            // pupils in percent, with two decimals. For example, 3 + 5 admitted of 40 gives 800 /
            // 40 = "20.00". Child1 shows rate(3), Child2 rate(2) and Child3 rate(1).
            Func<int, string> rate = n => (Enumerable.Range(1, n).Sum(l => exam.GetAdmit(l)) * 100.0 / School.StudentInfo.HisDict[2].TotalCount).ToString("F2");
            string look = Past();
            Assert.Equal(2, Regex.Matches(look, "PastItem\\(Clone\\)(#\\d+)?/Child0 ").Count);
            Assert.Contains("PastItem(Clone)/Child0 \"2\"", look);
            Assert.Contains("PastItem(Clone)/Child1 \"" + rate(3) + "\"", look);
            Assert.Contains("PastItem(Clone)/Child2 \"" + rate(2) + "\"", look);
            Assert.Contains("PastItem(Clone)/Child3 \"" + rate(1) + "\"", look);
            // Child4 shows the first score rank only when exam.First is set, otherwise "--". Class
            // 1, which took no exam, shows "--" and 0.00 in row #2, below the newer class.
            Assert.Contains("PastItem(Clone)/Child4 \"" + (exam.First ? exam.ScoreRank[0].ToString() : "--") + "\"", look);
            Assert.Contains("PastItem(Clone)#2/Child0 \"1\"", look);
            Assert.Contains("PastItem(Clone)#2/Child1 \"0.00\"", look);
            Assert.Contains("PastItem(Clone)#2/Child4 \"--\"", look);
        }

        [Fact]
        public void BudgetForecastsEachMonthToJuneAndWarnsOfTheFirstShortMonth()
        {
            Open();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnBudgetClick");
            // Twelve monthly rows, the last labelled "2-6", so the forecast runs to June of year
            // 2.
            Assert.Equal(12, Count("BudgetItem(Clone)"));
            Assert.Equal("2-6", _game.Text("BudgetItem(Clone)#12/Child0"));
            Assert.StartsWith("按照预算，到明年6月学校还将剩余", _game.Text("BudgetControl/PromptText"));
            _game.Run("call BudgetControl.OnCloseClick");
            _game.Run("call HandleControl.OnMenuClick");

            Build();
            _game.Run("call HandleControl.OnMenuClick");
            _game.Run("call HandleControl.OnSchoolClick");
            _game.Run("call HandleControl.OnBudgetClick");
            // With 40000 left after Build, the forecast's first short month is this July, and the
            // prompt names it.
            Assert.Equal("按照预算，今年7月学校的资金将会不足，请提前准备！", _game.Text("BudgetControl/PromptText"));
        }
    }
}
