/*
 * Plays whole seasons of a school year through the Game driver and checks both the popup texts and
 * the school's state afterwards. Each test makes a new school with Start, then uses Await to set
 * the date and let days pass until a titled popup shows, and answers it with click or call
 * commands through Game.Run, whose returned text is searched for panel paths and texts. State is
 * read and changed directly through School, the SchoolInfo of StageManager's shared instance, so a
 * test can set money, repute or students between popups to steer a branch. Order matters: an Await
 * with year 0 continues from the popup just answered.
 */
using System.Linq;
using HeadMaster.Conf;
using HeadMaster.Data;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The exam and money seasons of a school year, played through the scene: entrance exam,
    /// activities, contests, sponsors and honours, bills, exams and the school's level.
    /// </summary>
    public class ExamSeasonTests
    {
        /// <summary>
        /// The property is read on each use, so it gives the school of the current stage, not one
        /// kept from an earlier test.
        /// </summary>
        static SchoolInfo School { get { return StageManager.Instance.SchoolInfo; } }

        // A new school with its enrolment plan confirmed, at speed 10 (a day is 3 frames)
        static Game Start()
        {
            Game g = new Game();
            g.NewSchool("实验中学");
            g.Enrolment();
            string r = g.Run("call EnrollControl.OnConfirmClick");
            // Confirming the plan must put the enrolment panel line, prefixed with a minus, into
            // Run's output.
            Assert.Contains("- GameControl/StagePanel/EnrollPanel {EnrollControl}", r);
            GameControl.Instance.SetSpeed(10);
            return g;
        }

        // Sets the date (the day before a season) unless y is 0 and lets days pass until the popup titled
        // title shows; other popups are answered. Returns the popup's content.
        static string Await(Game g, int y, int m, int d, string title)
        {
            // A year of 0 keeps the current date, so a popup that follows the one just answered is
            // awaited without moving the date.
            if (y > 0)
            {
                g.Date(y, m, d);
            }
            return g.Await(title, 400, 0.1f);
        }

        [Fact]
        public void EntranceExamScoresAdmitsRewardsAndGraduates()
        {
            Game g = Start();
            StudentInfo si = School.StudentInfo;
            // AppendStudent adds 20 students with 1 as its second argument and 10 with 2; after
            // the three EnterNewYear calls they are in grade 3, the 30 that the exam popup counts
            // as 20 top and 10 good students.
            si.AppendStudent(0, 1, StudentSkill.None, 20);
            si.AppendStudent(0, 2, StudentSkill.None, 10);
            si.EnterNewYear(); si.EnterNewYear(); si.EnterNewYear();
            GradeInfo high3 = si.GetGradeInfo(3);
            high3.UpdStudyPoint(400, false);

            Assert.Equal("3-4学年的高考开始了，共有30名高三学生参加，其中尖子学生20名，优等学生10名。祝他们金榜题名！", Await(g, 4, 6, 6, "高考开始"));
            g.Run("click PopupPanel/MiddleButton");
            // Answering the start popup moves the grade's exam state to In.
            Assert.Equal(HTestState.In, high3.HTestData.State);

            Await(g, 4, 6, 22, "高考成绩");
            string look = g.Run("click PopupPanel/MiddleButton");
            Assert.Contains("ScorePanel/MsgPanel/Child0 \"参加高考人数为:30\"", look);
            Assert.Contains("ScorePanel/TitleText \"4年高考成绩\"", look);
            // Each of the 30 takers lands in exactly one score entry, so the counts sum to 30.
            Assert.Equal(30, high3.HTestData.ScoreDict.Values.Sum());
            g.Run("call ScoreControl.OnCloseClick");

            // A top scorer: advertising it costs money; short of money the popup stays open
            Assert.True(high3.HTestData.First);
            Assert.Contains("学校出了" + high3.HTestData.ScoreRank[0] + "分的状元！是否花费5.0万进行宣传？", Await(g, 0, 0, 0, "高考状元"));
            long money = School.Money;
            // With money at zero the advert click only shows a prompt and the popup stays; the
            // money is then restored so the second click pays 50000 and adds 30 repute.
            School.DecreaseMoney(money);
            Assert.Contains("PromptText", g.Run("click PopupPanel/RightButton"));
            School.IncreaseMoney(money);
            int repute = School.Repute;
            g.Run("click PopupPanel/RightButton");
            Assert.Equal(money - 50000, School.Money);
            Assert.Equal(repute + 30, School.Repute);

            Await(g, 4, 7, 9, "高考录取");
            look = g.Run("click PopupPanel/MiddleButton");
            Assert.Contains("AdmitPanel/MsgText \"参加高考人数为:30\"", look);
            Assert.True(high3.HTestData.AdmitDict.Values.Sum() > 0);
            g.Run("call AdmitControl.OnCloseClick");
            // At least one university admission must exist before the popup about them is awaited.
            int univ = high3.HTestData.UnivDict.Values.Sum();
            Assert.True(univ > 0);
            Assert.Contains("学年的高考录取结果出来了，", Await(g, 0, 0, 0, "名校录取"));
            g.Run("click PopupPanel/MiddleButton");
            Assert.Contains("奖励师生", Await(g, 0, 0, 0, "高考奖励"));
            money = School.Money;
            g.Run("click PopupPanel/RightButton");
            // Accepting the reward costs exactly 80000.
            Assert.Equal(money - 80000, School.Money);
            Await(g, 0, 0, 0, "升学宣传");
            // The left button declines the publicity, and no money check follows.
            g.Run("click PopupPanel/LeftButton");
            Await(g, 0, 0, 0, "上级奖励");
            money = School.Money;
            // 不点按钮，弹窗5秒后自动关闭，拨款照样到账
            g.Run("wait 5.1");
            // Only more than 50000 is required; the exact grant is not fixed here.
            Assert.True(School.Money > money + 50000);

            Assert.Equal("3-4学年的高考全部结束了，高三学生毕业离校。", Await(g, 4, 7, 19, "高考结束"));
            g.Run("click PopupPanel/MiddleButton");
            // After the end popup grade 3 is gone, so GetGradeInfo(3) gives null.
            Assert.Null(si.GetGradeInfo(3));
        }

        [Fact]
        public void ActivityAskShowsPanelsChargesAndIsHeld()
        {
            Game g = Start();
            Assert.StartsWith("教师节快到了，是否为老师们准备慰问品？需要花费", Await(g, 1, 9, 2, "教师节"));
            // The middle button opens the budget panel while the popup stays, so the right-button
            // clicks below still answer it.
            Assert.Contains("BudgetControl/PromptText", g.Run("click PopupPanel/MiddleButton"));
            g.Run("call BudgetControl.OnCloseClick");
            long money = School.Money;
            // The same zero-money step as in the exam test: paying shows a prompt and nothing is
            // charged until the money is restored.
            School.DecreaseMoney(money);
            Assert.Contains("PromptText", g.Run("click PopupPanel/RightButton"));
            School.IncreaseMoney(money);
            g.Run("click PopupPanel/RightButton");
            Assert.True(School.Money < money);
            // Paying marks activity 3 as Hold before the follow-up popup appears.
            Assert.Equal((int)ActivityHold.Hold, School.ActivityInfo.GetActive(3));
            Assert.Equal("教师节慰问品发放了，老师们很开心。", Await(g, 0, 0, 0, "教师节"));
            g.Run("click PopupPanel/MiddleButton");
            Assert.Equal(7, School.ActivityInfo.GetActive(3));

            // The winter camp (a county school's) opens the students' state; refused, it is not held
            School.IncreaseRepute(200);
            Assert.Equal("寒假即将开始，是否组织学生参加冬令营？", Await(g, 2, 1, 21, "冬令营"));
            // The middle button opens the students' state panel; after it closes, the popup still
            // takes the left-button refusal.
            Assert.Contains("SstateControl", g.Run("click PopupPanel/MiddleButton"));
            g.Run("call SstateControl.OnCloseClick");
            g.Run("click PopupPanel/LeftButton");
            // Refusing with the left button marks activity 4 as NHold.
            Assert.Equal((int)ActivityHold.NHold, School.ActivityInfo.GetActive(4));
        }

        [Fact]
        public void ContestBeginsAndItsWinnersCount()
        {
            Game g = Start();
            // Ten Math students are moved into grade 1 by one new year, and Math teachers are
            // added, so the contest has entrants.
            School.StudentInfo.AppendStudent(0, 3, StudentSkill.Math, 10);
            School.StudentInfo.EnterNewYear();
            School.TeacherInfo.AppendTeachers(1, (int)StudentSkill.Math, 4);
            Assert.Equal("全国中学生数学联赛开始了，学校的学生们正在为争夺一等奖而努力。", Await(g, 1, 10, 9, "竞赛开始"));
            g.Run("click PopupPanel/MiddleButton");
            // The result text is kept before the click and compared once the first-prize count is
            // read, so it must name that same count.
            string content = Await(g, 1, 11, 19, "竞赛结果");
            g.Run("click PopupPanel/MiddleButton");
            int won = School.StudentInfo.GetGradeInfo(1).CTestData.GetCount(1);
            // Between 1 and 3 first prizes are accepted.
            Assert.InRange(won, 1, 3);
            Assert.Equal("全国中学生数学联赛结束了，学校共有" + won + "名学生获得一等奖！", content);
        }

        [Fact]
        public void SponsorMedalAndStoryArrive()
        {
            Game g = Start();
            // Music skill is added before the story popup awaited next.
            School.StudentInfo.AddSkill((int)StudentSkill.Music, 10);
            Assert.Equal("学校发生了一件值得骄傲的事：校园歌手大赛夺冠！", Await(g, 1, 11, 14, "校园故事"));
            g.Run("click PopupPanel/MiddleButton");
            Assert.True(School.StudentInfo.StoryData.IsExist(1));
            // 故事的冷却在 StoryCDMin 到 StoryCDMax 天之间随机
            int[] cds = Enumerable.Range(0, 20).Select(i => { School.StudentInfo.StoryHandle(); return (int)School.StudentInfo.Pack()["story_cd"]; }).ToArray();
            var cd_params = ConfManager.Instance.SchoolParams;
            // More than one distinct value shows the cooldown is drawn, not fixed, and every value
            // must lie within StoryCDMin and StoryCDMax inclusive.
            Assert.True(cds.Distinct().Count() > 1 && cds.All(cd => cd >= cd_params["StoryCDMin"] && cd <= cd_params["StoryCDMax"]));

            School.StudentInfo.AddSkill((int)StudentSkill.Sport, 10);
            Assert.Equal("学校学生获得了“体育之星”称号！", Await(g, 1, 12, 14, "荣誉称号"));
            g.Run("click PopupPanel/MiddleButton");
            // The sport skill earns medal 1 exactly once.
            Assert.Equal(1, School.StudentInfo.MedalData.GetCount(1));

            Assert.Equal("1-2学年的固定资助10.0万已经到账。", Await(g, 2, 1, 9, "固定资助"));
            long money = School.Money;
            g.Run("click PopupPanel/MiddleButton");
            // The 100000 arrives with the click, as the money is read just before it.
            Assert.Equal(money + 100000, School.Money);
        }

        [Fact]
        public void BillsWarnThenPayByLoanAndAnUnpaidBillClosesTheSchool()
        {
            Game g = Start();
            Assert.Equal("4月底就要支付本月的各项开支了，请确认学校的资金是否充足。", Await(g, 1, 4, 24, "开支提醒"));
            Assert.Contains("BudgetControl/PromptText", g.Run("click PopupPanel/LeftButton"));
            g.Run("call BudgetControl.OnCloseClick");
            // The right button opens the sponsor panel, which for an ordinary school offers the
            // ordinary sponsorship.
            Assert.Contains("SponsorControl/ContentText \"普通高中可以获得普通赞助", g.Run("click PopupPanel/RightButton"));
            // The first ask loads the advert, the second shows it and the sponsor pays
            long money = School.Money;
            Assert.Contains("SponsorControl/PromptText", g.Run("call SponsorControl.OnSmaClick"));
            g.Run("call SponsorControl.OnSmaClick");
            // Only the second click adds the sponsor's 80000.
            Assert.Equal(money + 80000, School.Money);
            g.Run("call SponsorControl.OnCloseClick");
            g.Run("click PopupPanel/MiddleButton");

            // Short of money: a loan, then the bill is paid
            School.DecreaseMoney(School.Money - 1000);
            Assert.StartsWith("4月的开支如下：", Await(g, 0, 0, 0, "月度开支"));
            Assert.Contains("LoanPanel/ContentText \"贷款20.0万，分12个月还清", g.Run("click PopupPanel/MiddleButton"));
            g.Run("call LoanControl.OnConfirmClick");
            // The sheet panel opens from the left button; after it closes, the bill popup still
            // takes the right-button payment.
            Assert.Contains("SheetPanel", g.Run("click PopupPanel/LeftButton"));
            g.Run("call SheetControl.OnCloseClick");
            money = School.Money;
            g.Run("click PopupPanel/RightButton");
            Assert.True(School.Money < money);
            // With the loan taken, CanLoan is false.
            Assert.False(School.CanLoan());
            // 贷款随月度开支按月还
            Assert.Equal(200000 - School.MonthLoan, School.RestLoan);

            // No money and a loan running: seeking funds is not possible, closing shows the end
            Await(g, 1, 5, 24, "开支提醒");
            g.Run("click PopupPanel/MiddleButton");
            // Money is cleared while the loan still runs; the middle button then opens the seek
            // panel instead of a loan.
            School.DecreaseMoney(School.Money);
            Await(g, 0, 0, 0, "月度开支");
            Assert.Contains("SeekPanel/ContentText \"作为一所普通高中，可以向社会筹措资金", g.Run("click PopupPanel/MiddleButton"));
            Assert.Contains("SeekPanel/PromptText \"现在无法筹措资金。\"", g.Run("call SeekControl.OnSeekClick"));
            Assert.Contains("OverPanel/ContentText \"实验中学已经倒闭了。\"", g.Run("call SeekControl.OnBreakClick"));
            // Breaking up the school sets Break.
            Assert.True(School.Break);
            g.Run("call OverControl.OnBackClick");
            g.Run("call StartManager.OnStartClick");
            // Continuing the saved school from slot 1 shows the closed-school screen again, so the
            // closure is kept in the save.
            Assert.Contains("OverPanel/ContentText \"实验中学已经倒闭了。\"", g.Run("click ListPanel/Slot1/ContinueButton"));
        }

        [Fact]
        public void ExamShowsScoresAndBonusIsPaid()
        {
            Game g = Start();
            // 还没有年级的学校，考试的成绩面板也能打开
            Await(g, 1, 11, 9, "期中考试");
            string opened = g.Run("click PopupPanel/MiddleButton");
            Assert.Contains("ScorePanel {ScoreControl}", opened);
            // The panel must open with no error line in Run's output, although the school has no
            // grade yet.
            Assert.DoesNotContain("error:", opened);
            g.Run("call ScoreControl.OnCloseClick");
            // Twenty students are moved into grade 1 before the final exam, and each of the 20
            // must get a score.
            School.StudentInfo.AppendStudent(0, 2, StudentSkill.None, 20);
            School.StudentInfo.EnterNewYear();
            Assert.Equal("1-2学年第一学期期末考试结束了，成绩已经公布。", Await(g, 2, 1, 11, "期末考试"));
            string look = g.Run("click PopupPanel/MiddleButton");
            Assert.Contains("ScorePanel/TitleText \"期末考试\"", look);
            Assert.Equal(20, School.StudentInfo.GetGradeInfo(1).ScoreData.ScoreDict.Values.Sum());
            g.Run("call ScoreControl.OnCloseClick");
            Assert.Equal("期末考试结束了，是否拿出1.0万奖励成绩优秀的学生？", Await(g, 0, 0, 0, "考试奖励"));
            long money = School.Money;
            g.Run("click PopupPanel/RightButton");
            // Accepting the bonus costs exactly 10000.
            Assert.Equal(money - 10000, School.Money);
        }

        [Fact]
        public void LevelFollowsPrestige()
        {
            Game g = Start();
            School.IncreaseRepute(200);
            // 跨过一档只通知一次，再算一次名望也不再通知
            School.CalcPrestige();
            // Level 2 is reached as soon as CalcPrestige runs after the repute rise.
            Assert.Equal(2, School.Level);
            Assert.Equal("市教育局通知：实验中学办学成绩显著，升级为县重点高中！", Await(g, 0, 0, 0, "学校升级"));
            g.Run("click PopupPanel/MiddleButton");
            // 排着的弹窗相隔 PopupInter（0.5 秒）出来
            g.Run("wait 0.6");
            Assert.NotEqual("学校升级", g.Title());
            // Taking the 200 back brings the demotion popup.
            School.IncreaseRepute(-200);
            Assert.Equal("市教育局通知：实验中学的综合名望下降，由县重点高中降为普通高中。", Await(g, 0, 0, 0, "学校降级"));
        }
    }
}
