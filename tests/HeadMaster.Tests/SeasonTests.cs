/*
 * Plays a school through the events of its year, with one Game per test instance. Helpers advance
 * days until a popup title matches a regex, answering other popups on the way. They also build
 * schools at given stages: a new school with enrolment open, a school with its plan confirmed and
 * the date moved, or one fully enrolled. Tests click popup buttons and compare SchoolInfo money,
 * counts, levels and flags with ConfManager data before and after each click. Random events such
 * as transfers are replayed on the same day many times until each wanted outcome shows up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using HeadMaster.Conf;
using HeadMaster.Data;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The seasons of a school year (enrolment, hiring, terms, retirement, ageing buildings,
    /// incidents, transfers), played through the start program's scene.
    /// </summary>
    public class SeasonTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test method, so each test starts with its own
        /// Game.
        /// </summary>
        readonly Game _game = new Game();

        /// <summary>
        /// Read through StageManager on every access, so it follows whatever school the game holds
        /// at that moment.
        /// </summary>
        SchoolInfo School { get { return StageManager.Instance.SchoolInfo; } }

        // Days pass (five at a time) until a popup whose title matches shows; other popups are answered on the way.
        bool Until(string title, int days = 40)
        {
            // title is a regex matched against the current popup title, and a null title (no
            // popup) never matches. Returns false when nothing matched within days.
            return _game.Until(() => _game.Title() is string t && Regex.IsMatch(t, title), days, 5);
        }

        // A new school with its enrolment screen open.
        void Open()
        {
            // Checks that the enrolment screen is open, so that later steps start from a known
            // screen.
            _game.NewSchool("实验中学");
            _game.Enrolment();
            Assert.True(_game.Shows("EnrollPanel {EnrollControl}"));
        }

        // A new school whose enrolment is planned, then the given date.
        void Skip(int year, int month, int day)
        {
            Open();
            // Confirms the default plan before moving the date, so the school starts with an
            // enrolment under way.
            _game.Run("call EnrollControl.OnConfirmClick");
            _game.Date(year, month, day);
        }

        // A school through its first enrolment: the default plan at the given fee, every batch taken.
        void Enrol(int charge = 0)
        {
            Open();
            // The ChargeDrop index chooses the fee. OnValueChanged 0 is invoked after the pick, as
            // the help test does after picking the cost dropdown.
            _game.Run("pick ChargeDrop " + charge);
            _game.Run("call EnrollControl.OnValueChanged 0");
            _game.Run("call EnrollControl.OnConfirmClick");
            // Accepts each registration batch until the plan is full, or until no batch popup
            // comes within 10 days. The jump to 19 August must then bring the enrolment-end popup.
            while (School.EnrollInfo.EnrollCount < School.EnrollInfo.PlanCount && Until("新生报名", 10))
            {
                _game.Run("click PopupPanel/RightButton");
            }
            _game.Date(1, 8, 19);
            Assert.True(Until("招生结束"));
            _game.Run("click PopupPanel/MiddleButton");
        }

        // The course plan of each grade offered: the free lessons go to one row (2: mathematics).
        void PlanCourses(int row = 2)
        {
            // Confirms each grade's course screen in turn until none remains. On each screen the
            // row's Child2 is clicked while the remaining-lessons text starts with a nonzero
            // digit, so "10" keeps clicking and "0" stops.
            while (_game.Shows("CoursePanel {CourseControl}"))
            {
                while (Regex.IsMatch(_game.Look(), "OverplusText \"[1-9]"))
                {
                    _game.Run("click ListControl/CourseItem(Clone)#" + row + "/Child2");
                }
                _game.Run("call CourseControl.OnConfirmClick");
            }
        }

        // 层次之和，层次越高（号越小）分越高
        int Rank(int grade)
        {
            // Each student at level l counts 10 - l; for example, five students at level 3 add 35.
            // The sum rises when students move up and falls when they move down.
            return ConfManager.Instance.StudentLevels.Keys.Sum(l => School.StudentInfo.GradeLevelCount(grade, l) * (10 - l));
        }

        [Fact]
        public void EnrolmentPlansTakesOrDeclinesBatchesAndOpensTheNewClass()
        {
            Open();
            // 帮助：各层次学生按所选学费应交的学费与择校费
            _game.Run("pick ChargeDrop 2");
            // With fee index 2 picked, the help row for level 3 shows EnrollCharges[1][2].charge
            // times the level-1 school's charge ratio for level 3, divided by 100 as integers. A
            // charge of 1000 with a ratio of 80 would show 800.
            _game.Run("call EnrollControl.OnHelpClick");
            int charge = ConfManager.Instance.EnrollCharges[1][2].charge;
            StudentLevel mid = ConfManager.Instance.StudentLevels[3];
            string row = _game.Look();
            Assert.Contains("Child0 \"" + mid.name + "\"", row);
            Assert.Contains("Child1 \"" + (charge * ConfManager.Instance.SchoolLevels[1].charge_ratios[3] / 100) + "\"", row);
            _game.Run("call EhelpControl.OnCloseClick");
            _game.Run("call EnrollControl.OnStateClick");
            Assert.Contains("HstateItem(Clone)/Child3", _game.Look());
            _game.Run("call HstateControl.OnCloseClick");

            // With cost option 1, a plan of 9999 is refused with the limit prompt and money is
            // unchanged. A plan of 40 is then accepted.
            _game.Run("pick CostDrop 1");
            _game.Run("call EnrollControl.OnValueChanged 0");
            _game.Run("type PlanInput 9999");
            _game.Run("call EnrollControl.OnConfirmClick");
            Assert.Contains("PromptText \"计划招收人数不能超出限制哦！\"", _game.Look());
            long money = School.Money;
            _game.Run("type PlanInput 40");
            _game.Run("call EnrollControl.OnConfirmClick");
            Assert.False(_game.Shows("EnrollPanel {EnrollControl}"));
            // The accepted plan charges EnrollSpends[1][1].spend, stores 40 as PlanCount and
            // creates grade 0 even while it is still empty.
            Assert.Equal(money - ConfManager.Instance.EnrollSpends[1][1].spend, School.Money);
            Assert.Equal(40, School.EnrollInfo.PlanCount);
            Assert.NotNull(School.StudentInfo.GetGradeInfo(0));

            // The first batch is declined with the left button and adds no one. The count in the
            // second batch's text is parsed, and after the right button exactly that many join
            // grade 0, with EnrollFee added to money.
            Assert.True(Until("新生报名"));
            Assert.Matches("又有\\d+名学生前来报名", _game.Content());
            _game.Run("click PopupPanel/LeftButton");
            Assert.Equal(0, School.StudentInfo.GradeCount(0));
            Assert.True(Until("新生报名"));
            int count = int.Parse(Regex.Match(_game.Content(), "又有(\\d+)名").Groups[1].Value);
            money = School.Money;
            _game.Run("click PopupPanel/RightButton");
            Assert.Equal(count, School.StudentInfo.GradeCount(0));
            Assert.Equal(count, School.EnrollInfo.EnrollCount);
            Assert.Equal(money + School.EnrollInfo.EnrollFee, School.Money);

            // On 19 August enrolment ends and the text reports the total admitted. Closing the
            // popup clears EnrollFlag while grade 0 remains.
            _game.Date(1, 8, 19);
            Assert.True(Until("招生结束"));
            Assert.Contains("共录取新生" + count + "名", _game.Content());
            _game.Run("click PopupPanel/MiddleButton");
            Assert.False(School.EnrollInfo.EnrollFlag);
            Assert.NotNull(School.StudentInfo.GetGradeInfo(0));
        }

        [Fact]
        public void HiringCampaignOffersCandidatesHiresAndEnds()
        {
            // Adding 1000 reputation and running CalcPrestige raises the school to level 2. A
            // level-up popup may appear within one day and is closed if it does.
            Skip(1, 10, 1);
            // 名望够了，学校升为县重点，可以用猎头招聘
            School.IncreaseRepute(1000);
            School.CalcPrestige();
            Assert.Equal(2, School.Level);
            if (Until("学校升级", 1))
            {
                _game.Run("click PopupPanel/MiddleButton");
            }
            // Item 4 only raises the LevelLimit prompt at this level. Item 3, once confirmed,
            // deducts EmployItems[3].cost and starts the Head employ type.
            _game.Run("call HandleControl.OnEmployClick");
            // 国际招聘要求更高的学校等级
            _game.Run("click EmployItem(Clone)#4/Child2");
            Assert.Contains(ConfManager.Instance.PromptInfos["LevelLimit"].title, _game.Look());
            _game.Run("call PromptControl.Hide");
            long money = School.Money;
            _game.Run("click EmployItem(Clone)#3/Child2");
            _game.Run("click PromptPanel/RightButton");
            Assert.True(School.TeacherInfo.IsEmploy((int)EmployType.Head));
            Assert.Equal(money - ConfManager.Instance.EmployItems[3].cost, School.Money);
            _game.Run("call EmployControl.OnCloseClick");

            // The campaign first announces its start, then offers a candidate, who is declined.
            // The next offer's middle button opens that candidate's state screen.
            Assert.True(Until("猎头招聘"));
            Assert.Contains("开始", _game.Content());
            _game.Run("click PopupPanel/MiddleButton");
            Assert.True(Until("猎头招聘"));
            Assert.Contains("猎头推荐了", _game.Content());
            _game.Run("click PopupPanel/LeftButton");
            Assert.True(Until("猎头招聘"));
            _game.Run("click PopupPanel/MiddleButton");
            Assert.True(_game.Shows("TstateControl {TstateControl}"));
            _game.Run("call TstateControl.OnCloseClick");
            // 签约费和中介费不够：提示，弹窗留着
            int teachers = School.TeacherInfo.TotalCount;
            // All money is removed so that accepting shows MoneyLess, hires no one and keeps the
            // popup. After money is restored, accepting hires one teacher and charges for it.
            money = School.Money;
            School.DecreaseMoney(money);
            _game.Run("click PopupPanel/RightButton");
            Assert.Contains(ConfManager.Instance.PromptKeys["MoneyLess"], _game.Look());
            Assert.Equal(teachers, School.TeacherInfo.TotalCount);
            School.IncreaseMoney(money);
            _game.Run("click PopupPanel/RightButton");
            Assert.Equal(teachers + 1, School.TeacherInfo.TotalCount);
            Assert.True(School.Money < money);
            // After a hire CanEmploy(Head) is false. Within 30 days the campaign reports its end,
            // and IsEmploy then turns false.
            Assert.False(School.TeacherInfo.CanEmploy(EmployType.Head));
            Assert.True(Until("猎头招聘", 30));
            Assert.Contains("结束", _game.Content());
            _game.Run("click PopupPanel/MiddleButton");
            Assert.False(School.TeacherInfo.IsEmploy((int)EmployType.Head));

            // 再次招聘，中途亲手终止：同样开始、同样结束
            _game.Run("call HandleControl.OnEmployClick");
            // Starts item 3 again, then clicks it once more while the campaign runs, with no
            // confirmation. The end text must appear within three one-day steps.
            _game.Run("click EmployItem(Clone)#3/Child2");
            _game.Run("click PromptPanel/RightButton");
            _game.Run("call EmployControl.OnCloseClick");
            Assert.True(Until("猎头招聘"));
            Assert.Contains("开始", _game.Content());
            _game.Run("click PopupPanel/MiddleButton");
            _game.Run("call HandleControl.OnEmployClick");
            _game.Run("click EmployItem(Clone)#3/Child2");
            _game.Run("call EmployControl.OnCloseClick");
            Assert.True(_game.Until(() => _game.Content() == "猎头招聘结束了。", 3, 1));
        }

        [Fact]
        public void TermsChargeFeesPlanCoursesMoveGradesUpAndPromoteStudents()
        {
            Enrol();
            int count = School.StudentInfo.GradeCount(0);
            // 31 August opens the new school year, whose popup reports the number of new students
            // enrolled.
            _game.Date(1, 8, 31);
            Assert.True(Until("新学年开学"));
            Assert.Contains("新生" + count + "名", _game.Content());
            long money = School.Money;
            _game.Run("click PopupPanel/MiddleButton");
            Assert.Contains("TitleText \"" + ConfManager.Instance.StudentGrades[1].name + "课程安排\"", _game.Look());
            // Confirming with free lessons left is refused. PlanCourses then puts them all into
            // mathematics.
            _game.Run("call CourseControl.OnConfirmClick");
            Assert.Contains("还有剩余课程没有分配！", _game.Look());
            PlanCourses();
            // Starting the term collected fees and turned on teaching. It moved grade 0 into grade
            // 1 and left mathematics above its minimum lesson count.
            Assert.True(money < School.Money);
            Assert.True(School.Teach);
            Assert.Null(School.StudentInfo.GetGradeInfo(0));
            Assert.Equal(count, School.StudentInfo.GradeCount(1));
            Assert.True(School.CourseInfo.GetCourse(1, 2) > ConfManager.Instance.TeachSubjects[2].less_count);

            // 学习点攒够了，学生升入上一层次
            Assert.True(Until("成绩进步", 100));
            // Rank is sampled before the progress popup is closed, so the rise is measured across
            // that click.
            int rank = Rank(1);
            _game.Run("click PopupPanel/MiddleButton");
            Assert.True(Rank(1) > rank);
            // 每升一人用掉一份 up_limit：剩下的不够再升一人
            Assert.All(ConfManager.Instance.StudentLevels.Values.Where(l => l.up_next >= 0 && l.up_limit > 0),
                l => Assert.True(School.StudentInfo.GetGradeInfo(1).GetTotalStudy(l.level) < l.up_limit, l.name));

            // The winter break on 19 January stops teaching. 19 February starts a new term with
            // course planning, and 4 June brings the summer break, which stops teaching again.
            _game.Date(2, 1, 19);
            Assert.True(Until("寒假"));
            _game.Run("click PopupPanel/MiddleButton");
            Assert.False(School.Teach);
            _game.Date(2, 2, 19);
            Assert.True(Until("新学期开学"));
            _game.Run("click PopupPanel/MiddleButton");
            PlanCourses();
            Assert.True(School.Teach);
            _game.Date(2, 6, 4);
            Assert.True(Until("暑假"));
            _game.Run("click PopupPanel/MiddleButton");
            Assert.False(School.Teach);
        }

        [Fact]
        public void TooManyPeLessonsLetStudentsFall()
        {
            Enrol();
            _game.Date(1, 8, 31);
            Assert.True(Until("新学年开学"));
            _game.Run("click PopupPanel/MiddleButton");
            // Row 10 is PE. With every free lesson given to it, a decline popup appears within 100
            // days instead of progress, and Rank falls.
            Assert.Contains("CourseItem(Clone)#10/Child0 \"体育\"", _game.Look());
            PlanCourses(10);
            Assert.True(Until("成绩下滑", 100));
            Assert.DoesNotContain("成绩进步", _game.Look());
            int rank = Rank(1);
            _game.Run("click PopupPanel/MiddleButton");
            Assert.True(Rank(1) < rank);
        }

        [Fact]
        public void RetiringTeachersLeaveAndTheirSuccessorsAreOffered()
        {
            // Year 60 is late enough that the retirement popup counts every teacher, and closing
            // it leaves none.
            Skip(60, 8, 30);
            int teachers = School.TeacherInfo.TotalCount;
            Assert.True(Until("教师退休"));
            Assert.Contains(teachers + "名", _game.Content());
            // 第一条推荐：第一个有推荐等级的等级，按科目补上同样人数
            TeacherLevel first = ConfManager.Instance.TeacherLevels.Values.First(l => School.TeacherInfo.RetireLCount(l.level) > 0
                && ConfManager.Instance.TeacherLevels.ContainsKey(l.recom_level));
            // The first recommendation is the first level that has retirees and whose recom_level
            // exists. subs maps each subject to its retiree count and is read before the popup is
            // closed.
            School.TeacherInfo.RetireLCount(first.level, out Dictionary<int, int> subs);
            _game.Run("click PopupPanel/MiddleButton");
            Assert.Equal(0, School.TeacherInfo.TotalCount);
            // Accepting hires exactly the per-subject counts. The second recommendation is
            // declined and hires no one.
            Assert.True(Until("招聘推荐"));
            _game.Run("click PopupPanel/RightButton");
            int hired = School.TeacherInfo.TotalCount;
            Assert.Equal(subs.Values.Sum(), hired);
            Assert.All(subs, s => Assert.Equal(s.Value, School.TeacherInfo.SubjectCount(s.Key)));
            Assert.True(Until("招聘推荐"));
            _game.Run("click PopupPanel/LeftButton");
            Assert.Equal(hired, School.TeacherInfo.TotalCount);
        }

        [Fact]
        public void AgeingBuildingsWarnAndAreRenewedFromTheDetail()
        {
            // By year 20 buildings have aged. The warning quotes GetAgingCount, and its right
            // button opens the detail screen.
            Skip(20, 10, 8);
            Assert.True(Until("设施老化"));
            int aging = School.HardwareInfo.GetAgingCount();
            Assert.True(aging > 0);
            Assert.Contains(aging.ToString(), _game.Content());
            _game.Run("click PopupPanel/RightButton");
            Assert.True(_game.Shows("HdetailControl {HdetailControl}"));
            long money = School.Money;
            // Renewing everything after confirming clears all ageing and costs money. Closing the
            // detail screen must not bring the warning back.
            _game.Run("call HdetailControl.OnAllRenewClick");
            _game.Run("click PromptPanel/RightButton");
            Assert.False(School.HardwareInfo.HaveAging());
            Assert.True(School.Money < money);
            _game.Run("call HdetailControl.OnCloseClick");
            Assert.NotEqual("设施老化", _game.Title());
        }

        [Fact]
        public void IncidentsAskForMoneyAndReportTheirResult()
        {
            Enrol();
            // An anchored alternation of the escaped incident names, so only a title equal to one
            // of them matches.
            string[] names = ConfManager.Instance.ThingItems.Values.Select(t => Regex.Escape(t.name)).ToArray();
            string any = "^(" + string.Join("|", names) + ")$";
            // From 1 September, popups without a right button (results of earlier incidents) are
            // closed until an incident with a right button shows, or until nothing matches within
            // 120 days.
            _game.Date(1, 9, 1);
            // 上一件事的结果与新的事件同名：结果只有确定按钮
            while (Until(any, 120) && !_game.Shows("PopupPanel/RightButton [button"))
            {
                _game.Run("click PopupPanel/MiddleButton");
            }
            string title = _game.Title();
            // 钱不够时处理不了，弹窗留着
            long money = School.Money;
            // With money at zero, an incident with a positive use_money shows MoneyLess. Otherwise
            // it goes through and leaves money at -use_money; a use_money of -500 would leave 500.
            School.DecreaseMoney(money);
            _game.Run("click PopupPanel/RightButton");
            ThingItem conf = ConfManager.Instance.ThingItems.Values.First(t => t.name == title);
            if (conf.use_money > 0)
            {
                Assert.Contains(ConfManager.Instance.PromptKeys["MoneyLess"], _game.Look());
                School.IncreaseMoney(money);
                // A non-empty handle_middle means the middle button opens the budget or
                // teacher-state screen, which is closed before handling again.
                if (conf.handle_middle != string.Empty)
                {
                    _game.Run("click PopupPanel/MiddleButton");
                    Assert.Matches("\\{(Budget|Tstate)Control\\}", _game.Look());
                    _game.Run("call " + (_game.Shows("{BudgetControl}") ? "Budget" : "Tstate") + "Control.OnCloseClick");
                }
                _game.Run("click PopupPanel/RightButton");
                Assert.Equal(money - conf.use_money, School.Money);
            }
            else
            {
                Assert.Equal(-conf.use_money, School.Money);
            }
            // 结果：同名、只有确定按钮（有的处理没有结果，等下一件事的也行）
            while (Until(any, 90) && _game.Shows("PopupPanel/RightButton [button"))
            {
                _game.Run("click PopupPanel/LeftButton");
            }
            // Before this, each further incident popup with a right button was declined with the
            // left button until none matched within 90 days or a popup without a right button
            // showed. That popup must also lack a left button.
            Assert.DoesNotContain("LeftButton [button", _game.Look());
            // 排在后面的弹窗（如月初的开支）可以接着出来
            _game.Run("click PopupPanel/MiddleButton");
            // Closing it must reveal a different popup, or none.
            Assert.NotEqual(title, _game.Title());
        }

        // The given day passes, popups on the way answered: whether one whose title matches shows.
        bool Pass(int year, int month, int day, string title)
        {
            // The wait also stops once the current day differs from day and the stage is Work. The
            // result needs some popup title to be showing at the end, and callers check which one
            // it is.
            _game.Date(year, month, day);
            return _game.Until(() => _game.Title() is string t && Regex.IsMatch(t, title)
                || School.TimeManager.CurrentDay != day && StageManager.Instance.State == StageState.Work, 40, 0.2f) && _game.Title() != null;
        }

        [Fact]
        public void TransfersBringInLetGoOrRefundWithALoan()
        {
            // 学费高于最低档、没有声望：因学费、声望而来的转学是转出
            Enrol(2);
            // Reputation is brought to zero by subtracting its own value.
            School.IncreaseRepute(-School.Repute);
            bool seen_in = false, seen_out = false;
            // 24 August is replayed up to 200 times until both a transfer in and a transfer out
            // have been seen. Passes without such a popup are skipped.
            for (int i = 0; i < 200 && !(seen_in && seen_out); i++)
            {
                if (!Pass(1, 8, 24, "转学申请|学生转出"))
                {
                    continue;
                }
                int before = School.StudentInfo.GradeCount(0);
                // The count is the number before "名" in the popup text.
                int count = int.Parse(Regex.Match(_game.Content(), "有(\\d+)名").Groups[1].Value);
                if (_game.Title() == "转学申请")
                {
                    long money = School.Money;
                    // Accepting a transfer in adds count students to grade 0 and does not lower
                    // money.
                    _game.Run("click PopupPanel/RightButton");
                    Assert.Equal(before + count, School.StudentInfo.GradeCount(0));
                    Assert.True(School.Money >= money);
                    seen_in = true;
                }
                else
                {
                    // Letting a transfer out go removes count students from grade 0.
                    _game.Run("click PopupPanel/MiddleButton");
                    Assert.Equal(before - count, School.StudentInfo.GradeCount(0));
                    seen_out = true;
                }
            }
            Assert.True(seen_in && seen_out);

            _game.Date(1, 8, 31);
            Assert.True(Until("新学年开学"));
            _game.Run("click PopupPanel/MiddleButton");
            PlanCourses();
            // 下学期：退费时钱不够，先贷款
            for (int i = 0; i < 200; i++)
            {
                // Money is zeroed on each pass, so a refund cannot be paid from cash.
                School.DecreaseMoney(School.Money);
                if (!Pass(2, 2, 14, "学生转出"))
                {
                    continue;
                }
                // 只转走免学费的学生时不退费，也就不用贷款：让他们走，再等
                int before = School.StudentInfo.GradeCount(1);
                int count = int.Parse(Regex.Match(_game.Content(), "有(\\d+)名").Groups[1].Value);
                // A popup without the middle button is a transfer with no refund. It is let go
                // with the left button, and the loop waits for another.
                if (!_game.Shows("PopupPanel/MiddleButton [button]"))
                {
                    _game.Run("click PopupPanel/LeftButton");
                    Assert.Equal(before - count, School.StudentInfo.GradeCount(1));
                    continue;
                }
                // The right button needs money for the refund and shows MoneyLess. The middle
                // button opens the loan screen, where confirming raises RestLoan, and the right
                // button then pays and keeps the students.
                _game.Run("click PopupPanel/RightButton");
                Assert.Contains(ConfManager.Instance.PromptKeys["MoneyLess"], _game.Look());
                _game.Run("click PopupPanel/MiddleButton");
                _game.Run("call LoanControl.OnConfirmClick");
                Assert.True(School.RestLoan > 0);
                long money = School.Money;
                _game.Run("click PopupPanel/RightButton");
                // 付了钱，学生留下
                Assert.True(School.Money < money);
                Assert.Equal(before, School.StudentInfo.GradeCount(1));
                // Stops at the first refund paid with a loan. 200 passes without one fail the
                // test.
                return;
            }
            Assert.Fail("no transfer out");
        }

        [Fact]
        public void HousingTransfersCountOnlyTheStudentsInSchool()
        {
            // 已经高考完的毕业班还在名单里，但不住校：校舍只要装得下在校生
            Skip(1, 8, 24);
            StudentInfo si = School.StudentInfo;
            // Fills grade 0 to capacity and ages it three years into grade 3, whose exam is marked
            // Over. A fresh enrolment then adds 20 students on top.
            si.AppendStudent(0, 3, StudentSkill.None, School.HardwareInfo.StudentCapacity());
            si.EnterNewYear(); si.EnterNewYear(); si.EnterNewYear();
            si.GetGradeInfo(3).HTestData.State = HTestState.Over;
            si.EnterEnroll();
            si.AppendStudent(0, 3, StudentSkill.None, 20);
            for (int i = 0; i < 200; i++)
            {
                // Other transfers are answered, with the left button if it is present and
                // otherwise the middle one, until one cites housing. That one must be a transfer
                // in, because the finished graduates are not counted against capacity.
                if (!Pass(1, 8, 24, "转学申请|学生转出"))
                {
                    continue;
                }
                if (_game.Content().Contains("住宿条件"))
                {
                    Assert.Equal("转学申请", _game.Title());
                    return;
                }
                _game.Run(_game.Shows("PopupPanel/LeftButton [button]") ? "click PopupPanel/LeftButton" : "click PopupPanel/MiddleButton");
            }
            Assert.Fail("no transfer for housing");
        }
    }
}
