/*
 * Tests for the menu's teacher, student and hardware screens, each on its own school built by
 * Running. Running goes through the start screen and the first enrolment, then sets students,
 * grades and course plans straight through SchoolInfo calls instead of letting time pass. Each
 * screen is reached through Open, and the text that the last command returns is read as the shown
 * screen. Shown values are compared with the config tables in ConfManager.Instance and with the
 * school's data. Money edge cases are made with LeaveMoney and IncreaseMoney: one short of a cost
 * is refused, and the exact cost succeeds and leaves 0.
 */
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// The menu's teacher, student and building screens, opened from HandleControl in a running school.
    /// </summary>
    public class MenuStaffTests
    {
        /// <summary>
        /// Static and read anew on each use: it only means something after a Game has built the
        /// scene, and then it refers to that Game's school.
        /// </summary>
        static SchoolInfo School { get { return StageManager.Instance.SchoolInfo; } }

        // A new school past its enrolment plan, with two grades admitted and taught (as the 9/1 term start
        // moves each intake up a grade), and a course plan for both.
        static Game Running()
        {
            Game game = new Game();
            game.NewSchool("实验中学");
            game.Enrolment();
            game.Run("call EnrollControl.OnConfirmClick");
            game.Settle();
            for (int grade = 0; grade < 2; grade++)
            {
                // Each pass adds 40 + grade maths pupils and 5 art pupils. TeachStart and
                // EnterEnroll then move that intake up, so after two passes there are two grades,
                // the older one holding 40 + 5.
                School.StudentInfo.AppendStudent(0, 3, StudentSkill.Math, 40 + grade);
                School.StudentInfo.AppendStudent(0, 1, StudentSkill.Art, 5);
                School.TeachStart(true);
                School.StudentInfo.EnterEnroll();
            }
            foreach (int grade in new[] { 1, 2 })
            {
                // Grade g gets 8 lessons of subject 1, 7 + g of subject 2 and 6 of subject 3. So
                // grade 1 has 8 of subject 2 and grade 2 has 9, the numbers the Scourse test
                // expects.
                School.CourseInfo.SetCourse(grade, new Dictionary<int, int> { { 1, 8 }, { 2, 7 + grade }, { 3, 6 } });
            }
            return game;
        }

        /// <summary>
        /// The menu must be opened before its part, and the part before the screen. The result of
        /// the screen's own call is returned as the freshly opened screen.
        /// </summary>
        static string Open(Game game, string part, string screen)
        {
            game.Run("call HandleControl.OnMenuClick");
            game.Run("call HandleControl.On" + part + "Click");
            return game.Run("call HandleControl.On" + screen + "Click");
        }

        // Spends down to the given sum, as bills would.
        static void LeaveMoney(long money)
        {
            // Decreases by the difference, so money ends exactly at the given sum. For example,
            // 1,000,000 with a target of 49999 decreases by 950001.
            School.DecreaseMoney(School.Money - money);
        }

        [Fact]
        public void EmployHiresForItsCostDismissesAndRefusesWithoutMoney()
        {
            Game game = Running();
            Open(game, "Teacher", "Employ");
            // Config for the first row's hire. Its cost and its use/unuse labels are what the row
            // must show and charge.
            EmployItem normal = ConfManager.Instance.EmployItems[1];
            long money = School.Money;

            // Hiring first asks for confirmation; only the prompt's right button hires.
            Assert.Contains("PromptPanel/RightButton/Child0", game.Run("click EmployItem(Clone)/Child2"));
            string hired = game.Run("click PromptPanel/RightButton");
            Assert.True(School.TeacherInfo.IsEmploy(1));
            Assert.Equal(money - normal.cost, School.Money);
            Assert.Contains("EmployItem(Clone)/Child2/Child0 \"" + normal.unuse + "\"", hired);

            // Dismissing is immediate, with no prompt, and puts the label back to use.
            Assert.Contains("EmployItem(Clone)/Child2/Child0 \"" + normal.use + "\"", game.Run("click EmployItem(Clone)/Child2"));
            Assert.False(School.TeacherInfo.IsEmploy(1));

            // One short of the second row's cost: the confirm shows the MoneyLess prompt and
            // nothing is hired.
            LeaveMoney(ConfManager.Instance.EmployItems[2].cost - 1);
            game.Run("click EmployItem(Clone)#2/Child2");
            Assert.Contains(ConfManager.Instance.PromptKeys["MoneyLess"], game.Run("click PromptPanel/RightButton"));
            Assert.False(School.TeacherInfo.IsEmploy(2));
        }

        [Fact]
        public void TdetailUpgradesInBatchFiresAndKeepsTheLastTaughtTeacher()
        {
            Game game = Running();
            Open(game, "Teacher", "Tdetail");
            TeacherLevel first = ConfManager.Instance.TeacherLevels[3];
            // The right list's first row is the total, matching the school's teacher count.
            Assert.Contains("RightList/TdetailItem2(Clone)/Child1 \"" + School.TeacherInfo.TotalCount + "\"", game.Look());

            // 数学: two first-level teachers (row 4); row 3 is the level above
            game.Run("click LeftList/TdetailItem1(Clone)#2");
            game.Run("click RightList/TdetailItem2(Clone)#4/Child2");
            game.Run("type UpgradePanel/CountInput 1");
            // Without enough growth points, upgrading even one is refused with 提升数量错误.
            Assert.Contains("提升数量错误！", game.Run("click UpgradePanel/ConfirmButton"));
            School.TeacherInfo.UpdTeachGrow(2, first.cost * 2 - School.TeacherInfo.GetTeachGrow(2));
            game.Run("click UpgradePanel/CancelButton");
            game.Run("click RightList/TdetailItem2(Clone)#4/Child2");
            game.Run("type UpgradePanel/CountInput 1");
            string up = game.Run("click UpgradePanel/ConfirmButton");
            // One of the two first-level teachers moves up: row 3 (the level above) and row 4 now
            // show 1 each.
            Assert.Contains("TdetailItem2(Clone)#3/Child1 \"1\"", up);
            Assert.Contains("TdetailItem2(Clone)#4/Child1 \"1\"", up);
            Assert.Equal(first.cost, School.TeacherInfo.GetTeachGrow(2));

            long money = School.Money;
            game.Run("click RightList/TdetailItem2(Clone)#4/Child3");
            game.Run("click PromptPanel/RightButton");
            // Firing through the confirm prompt charges first.fire_fee and leaves no first-level
            // 数学 teacher.
            Assert.Equal(money - first.fire_fee, School.Money);
            Assert.Equal(0, School.TeacherInfo.SubjectLevelCount(2, 3));
            // the one left teaches this term's 数学 lessons
            game.Run("click RightList/TdetailItem2(Clone)#3/Child3");
            Assert.Contains("本学期安排了数学课", game.Look());
            Assert.Equal(1, School.TeacherInfo.SubjectCount(2));
        }

        [Fact]
        public void TstateComparesTeachersWithTheCoursePlan()
        {
            Game game = Running();
            // 300 extra pupils in grade 1 and a plan with 2 lessons of subject 4 push need above
            // what the staff covers.
            School.StudentInfo.AppendStudent(1, 3, StudentSkill.Math, 300);
            School.CourseInfo.SetCourse(1, new Dictionary<int, int> { { 1, 8 }, { 4, 2 } });
            string screen = Open(game, "Teacher", "Tstate");
            // 语文: 2 first-level teachers for both grades; 物理: one second-level teacher for grade 1
            Assert.Contains("TstateItem(Clone)/Child2 \"200\"", screen);
            Assert.Contains("TstateItem(Clone)/Child3 \"" + School.CourseInfo.CourseExpect(1) + "\"", screen);
            // Child3 is the need from the course plan and Child4 the verdict: 不够 for 语文, 太少 for 物理
            // (its need is grade 1's pupil count), 足够 for row 5.
            Assert.Contains("TstateItem(Clone)/Child4 \"不够\"", screen);
            Assert.Contains("TstateItem(Clone)#4/Child3 \"" + School.StudentInfo.GradeCount(1) + "\"", screen);
            Assert.Contains("TstateItem(Clone)#4/Child4 \"太少\"", screen);
            Assert.Contains("TstateItem(Clone)#5/Child4 \"足够\"", screen);
        }

        [Fact]
        public void TwageListsEachStaffedLevel()
        {
            Game game = Running();
            string screen = Open(game, "Teacher", "Twage");
            TeacherLevel first = ConfManager.Instance.TeacherLevels[3];
            int count = School.TeacherInfo.LevelCount(3);
            Assert.Contains("TwageItem(Clone)/Child1 \"" + School.TeacherInfo.TotalCount + "\"", screen);
            Assert.Contains("TwageItem(Clone)#2/Child0 \"" + first.name + "\"", screen);
            // The wage shown for a level is its teacher count times its config wage, formatted
            // with ValueToCStr.
            Assert.Contains("TwageItem(Clone)#2/Child2 \"" + (count * first.wage).ValueToCStr() + "\"", screen);
            Assert.Contains("TwageItem(Clone)#3/Child0 \"二级教师\"", screen);
        }

        [Fact]
        public void TretireCountsThisOrNextYearsRetirements()
        {
            Game game = Running();
            TeacherLevel first = ConfManager.Instance.TeacherLevels[3];
            // The third argument is this year minus first.retire_age, so this teacher reaches
            // retirement age this year.
            School.TeacherInfo.AppendTeacher(3, 2, School.TimeManager.CurrentYear - first.retire_age);
            string screen = Open(game, "Teacher", "Retire");
            Assert.Contains("PromptText \"今年8月底教师退休情况如下\"", screen);
            // Row #2 shows 3 and 1; row 1 is not checked here.
            Assert.Contains("TretireItem(Clone)#2/Child1 \"3\"", screen);
            Assert.Contains("TretireItem(Clone)#2/Child2 \"1\"", screen);
            game.Run("call TretireControl.OnCloseClick");

            // From 9/2 on, the screen no longer reports this August's retirements but next year's,
            // as its prompt text shows.
            game.Date(School.TimeManager.CurrentYear, 9, 2);
            screen = Open(game, "Teacher", "Retire");
            Assert.Contains("PromptText \"明年8月底教师退休情况如下\"", screen);
        }

        [Fact]
        public void ThelpShowsCapacityAndCostPerSubject()
        {
            Game game = Running();
            string screen = Open(game, "Teacher", "Thelp");
            // The first row shows 不能提升, while row 4 shows the upgrade cost from TeacherLevels[4].
            Assert.Contains("ThelpItem2(Clone)/Child2 \"不能提升\"", screen);
            Assert.Contains("ThelpItem2(Clone)#4/Child2 \"" + ConfManager.Instance.TeacherLevels[4].cost + "\"", screen);
            TeachSubject sport = ConfManager.Instance.TeachSubjects[10];
            string other = game.Run("click LeftList/ThelpItem1(Clone)#10");
            // For subject 10 the capacity shown is the subject's stu_ratio ×
            // TeacherLevels[1].stu_count.
            Assert.Contains("ThelpItem2(Clone)/Child1 \"" + sport.stu_ratio * ConfManager.Instance.TeacherLevels[1].stu_count + "\"", other);
        }

        [Fact]
        public void SdetailCountsTheSchoolAndEachGrade()
        {
            Game game = Running();
            string screen = Open(game, "Student", "Sdetail");
            Assert.Contains("LeftList/SdetailItem1(Clone)/Child0 \"高二\"", screen);
            Assert.Contains("LeftList/SdetailItem1(Clone)#2/Child0 \"高一\"", screen);
            Assert.Contains("RightList/SdetailItem2(Clone)/Child1 \"" + School.StudentInfo.TotalCount1 + "\"", screen);
            string grade2 = game.Run("click LeftList/SdetailItem1(Clone)");
            Assert.Contains("RightList/SdetailItem2(Clone)/Child1 \"" + School.StudentInfo.GradeCount(2) + "\"", grade2);
            // After clicking 高二, its second right row shows the 5 art pupils Running added to that
            // intake.
            Assert.Contains("RightList/SdetailItem2(Clone)#2/Child1 \"5\"", game.Look());
        }

        [Fact]
        public void SstateListsEachGradeInSchool()
        {
            Game game = Running();
            string screen = Open(game, "Student", "Sstate");
            Assert.Contains("SstateItem(Clone)/Child0 \"高一\"", screen);
            Assert.Contains("SstateItem(Clone)/Child1 \"" + School.StudentInfo.GradeCount(1) + "\"", screen);
            Assert.Contains("SstateItem(Clone)#2/Child0 \"高二\"", screen);
            // The pressure column comes straight from StudentGrades[2].press_point.
            Assert.Contains("SstateItem(Clone)#2/Child2 \"" + ConfManager.Instance.StudentGrades[2].press_point + "\"", screen);
        }

        [Fact]
        public void ScourseShowsEachGradesWeeklyLessons()
        {
            Game game = Running();
            string screen = Open(game, "Student", "Scourse");
            Assert.Contains("TabPanel/Tab1/Child0 \"高二\"", screen);
            // There is a tab only for grades in school, so there is no Tab0. Tab1 is 高二 with 9
            // lessons of subject 2 (7 + 2), and Tab2 is 高一 with 8.
            Assert.DoesNotContain("TabPanel/Tab0", screen);
            Assert.Contains("ScourseItem(Clone)#2/Child1 \"9\"", screen);
            // The weekly effect is the lesson count × subject 2's GetEffect(1): 9 × GetEffect(1).
            Assert.Contains("ScourseItem(Clone)#2/Child2 \"" + 9 * ConfManager.Instance.TeachSubjects[2].GetEffect(1) + "\"", screen);
            Assert.Contains("ScourseItem(Clone)#2/Child1 \"8\"", game.Run("click TabPanel/Tab2"));
        }

        [Fact]
        public void HdetailUpgradesInBatchRenewsOneAndAllAndRefusesWithoutMoney()
        {
            Game game = Running();
            HardwareLevel plain = ConfManager.Instance.HardwareKinds[1].HardwareLevels[1];
            Open(game, "Hardware", "Hdetail");
            game.Run("call HdetailControl.OnBatchUpgradeClick");
            Assert.Contains("UpgradePanel/CountText \"1\"", game.Look());
            // One short of the first kind's upgrade cost is refused. With one more, the same
            // confirm succeeds, leaves money at 0 and puts one building into the Upgrade state.
            LeaveMoney(plain.upgrade_cost - 1);
            Assert.Contains("升级费用不足！", game.Run("click UpgradePanel/ConfirmButton"));
            School.IncreaseMoney(1);
            Assert.Contains("升级中", game.Run("click UpgradePanel/ConfirmButton"));
            Assert.Equal(1, School.HardwareInfo.GetHardwareCount(1, 1, HardwareState.Upgrade));
            Assert.Equal(0, School.Money);
            game.Run("call HdetailControl.OnCloseClick");
            game.Run("call HandleControl.OnMenuClick");

            // the other first buildings age keep_year years on, marked by the day's refresh
            game.Date(1 + plain.keep_year, 10, 1);
            // Waiting past day 1 in Work makes sure the day's refresh has run and marked buildings
            // that reached keep_year as aging.
            game.Until(() => School.TimeManager.CurrentDay > 1 && StageManager.Instance.State == StageState.Work, 40, 0.5f);
            Assert.Equal(2, School.HardwareInfo.GetAgingCount());
            Assert.Contains("AgingText \"2\"", Open(game, "Hardware", "Hdetail"));
            Assert.Contains("HdetailItem2(Clone)/Child3/Child0 \"翻新\"", game.Run("click LeftList/HdetailItem1(Clone)#2"));
            // Exactly one renewal's cost is given. The renewal succeeds, money returns to 0 and
            // aging falls from 2 to 1.
            School.IncreaseMoney(plain.renew_cost);
            game.Run("click HdetailItem2(Clone)/Child3");
            string renewed = game.Run("click PromptPanel/RightButton");
            Assert.Contains("AgingText \"1\"", renewed);
            Assert.Contains("翻新中", renewed);
            Assert.Equal(0, School.Money);

            game.Run("call HdetailControl.OnAllRenewClick");
            // Renewing all with no money is refused with MoneyLess and changes nothing. The left
            // button dismisses the prompt.
            Assert.Contains(ConfManager.Instance.PromptKeys["MoneyLess"], game.Run("click PromptPanel/RightButton"));
            Assert.Equal(1, School.HardwareInfo.GetAgingCount());
            game.Run("click PromptPanel/LeftButton");
            // Exactly the renew cost of kind 3's first level, the one aging building left, so
            // renewing all succeeds and leaves 0.
            School.IncreaseMoney(ConfManager.Instance.HardwareKinds[3].HardwareLevels[1].renew_cost);
            game.Run("call HdetailControl.OnAllRenewClick");
            Assert.Contains("AgingText \"0\"", game.Run("click PromptPanel/RightButton"));
            Assert.Equal(0, School.Money);

            // two plain gardens built; a batch of one upgrades one, and reopened the panel shows the first kind again
            School.HardwareInfo.BuildHardware(6, 1);
            School.HardwareInfo.BuildHardware(6, 1);
            // Money for the gardens' upkeep and upgrade. At speed 10 the loop then waits up to 200
            // days for both to finish building.
            School.IncreaseMoney(1000000);
            game.Run("call HdetailControl.OnCloseClick");
            game.Run("call HandleControl.OnMenuClick");
            GameControl.Instance.SetSpeed(10);
            Assert.True(game.Until(() => School.HardwareInfo.GetHardwareCount(6, 1, HardwareState.Normal) == 2, 200, 1));
            Open(game, "Hardware", "Hdetail");
            game.Run("call HdetailControl.OnBatchUpgradeClick");
            game.Run("pick KindDrop 5");
            // The upgrade panel counts the two finished gardens. A batch of 1 leaves one in
            // Upgrade and one Normal.
            Assert.Contains("UpgradePanel/CountText \"2\"", game.Look());
            game.Run("type CountInput 1");
            game.Run("click UpgradePanel/ConfirmButton");
            Assert.Equal(1, School.HardwareInfo.GetHardwareCount(6, 1, HardwareState.Upgrade));
            Assert.Equal(1, School.HardwareInfo.GetHardwareCount(6, 1, HardwareState.Normal));
            string reopened = game.Run("call HdetailControl.OnBatchUpgradeClick");
            // Reopening the batch panel goes back to the first kind (教学楼) and its count, not the
            // kind picked last.
            Assert.Contains("KindDrop/captionText \"教学楼\"", reopened);
            Assert.Contains("UpgradePanel/CountText \"1\"", reopened);
        }

        [Fact]
        public void HstateComparesCapacityWithNeed()
        {
            Game game = Running();
            string screen = Open(game, "Hardware", "Hstate");
            Assert.Contains("HstateItem(Clone)/Child0 \"教学楼\"", screen);
            Assert.Contains("HstateItem(Clone)/Child2 \"" + School.StudentInfo.ExpectCount + "\"", screen);
            Assert.Contains("HstateItem(Clone)/Child3 \"足够\"", screen);
            Assert.Contains("HstateItem(Clone)#3/Child2 \"" + School.TeacherInfo.TotalCount + "\"", screen);
        }

        [Fact]
        public void HbuildBuildsBuysLandAndChecksAreaAndMoney()
        {
            Game game = Running();
            Open(game, "Hardware", "Hbuild");
            HardwareKind lab = ConfManager.Instance.HardwareKinds[4];
            long cost = lab.HardwareLevels[1].build_cost;
            // Free area is the school area minus the area in use. It is the base for the too-big
            // count and for the changes after building and buying land.
            int rest = School.Area - School.HardwareInfo.GetUseArea();
            Assert.Contains("RestAreaText \"" + rest + "\"", game.Look());

            game.Run("click HbuildItem(Clone)#4/Child3");
            // One lab more than the free area holds is refused with 学校面积不够.
            game.Run("type CCountInput " + (rest / lab.area + 1));
            Assert.Contains("学校面积不够！", game.Run("click CConfirmButton"));
            long before = School.Money;
            // A count this large makes count × lab.area pass int.MaxValue. The test only requires
            // that no money is spent.
            game.Run("type CCountInput " + (int.MaxValue / lab.area + 1));
            game.Run("click CConfirmButton");
            Assert.Equal(before, School.Money);
            game.Run("type CCountInput 2");
            long money = School.Money;
            string built = game.Run("click CConfirmButton");
            // Two labs cost 2 × build_cost, the row's count becomes 2, and free area drops by 2 ×
            // lab.area.
            Assert.Equal(money - 2 * cost, School.Money);
            Assert.Contains("HbuildItem(Clone)#4/Child1 \"2\"", built);
            Assert.Contains("RestAreaText \"" + (rest - 2 * lab.area) + "\"", built);

            game.Run("call HbuildControl.OnExpandClick");
            game.Run("pick ELevelDrop 1");
            int land = 1000;
            // Buying 1000 area costs SchoolAreas[1000]. One short is refused with 扩建费用不足. With the
            // exact sum, free area grows by 1000 and money ends at 0.
            LeaveMoney(ConfManager.Instance.SchoolAreas[land] - 1);
            Assert.Contains("扩建费用不足！", game.Run("click EConfirmButton"));
            School.IncreaseMoney(1);
            Assert.Contains("RestAreaText \"" + (rest - 2 * lab.area + land) + "\"", game.Run("click EConfirmButton"));
            Assert.Equal(0, School.Money);
        }

        [Fact]
        public void HkeepSumsUpkeepPerBuilding()
        {
            Game game = Running();
            string screen = Open(game, "Hardware", "Hkeep");
            Assert.Contains("HkeepItem(Clone)/Child1 \"3\"", screen);
            // Child2 of the first row is the school's whole upkeep. Row 3's is one plain
            // dormitory's keep_cost (kind 2, level 1).
            Assert.Contains("HkeepItem(Clone)/Child2 \"" + School.HardwareInfo.GetKeepFee().ValueToCStr() + "\"", screen);
            Assert.Contains("HkeepItem(Clone)#3/Child0 \"普通学生宿舍\"", screen);
            Assert.Contains("HkeepItem(Clone)#3/Child2 \"" + ConfManager.Instance.HardwareKinds[2].HardwareLevels[1].keep_cost.ValueToCStr() + "\"", screen);
        }

        [Fact]
        public void HhelpListsEveryKindAndLevel()
        {
            Game game = Running();
            string screen = Open(game, "Hardware", "Hhelp");
            Assert.Contains("HhelpItem(Clone)/Child0 \"普通教学楼\"", screen);
            // Row 18 shows 不限 and kind 6's effect name.
            Assert.Contains("HhelpItem(Clone)#18/Child1 \"不限\"", screen);
            Assert.Contains("HhelpItem(Clone)#18/Child2 \"" + ConfManager.Instance.HardwareKinds[6].effect_name + "\"", screen);
        }
    }
}
