using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// School state and calendar. The stage is built inactive, as the scene holds it before the
    /// game starts, so its Awake does not run and only its State drives the calendar.
    /// </summary>
    public class DataTests
    {
        StageManager _stage;

        public DataTests()
        {
            Host.Reset();
            ConfManager.Instance.Init();
            GameObject go = new GameObject("StagePanel");
            go.SetActive(false);
            _stage = go.AddComponent<StageManager>();
        }

        TimeManager NewTime(int year, int month, int day)
        {
            TimeManager time = new TimeManager(_stage, 1f);
            time.Init(year, month, day);
            return time;
        }

        // 每次 Work 前进一天（每天 1 秒）
        static void Days(TimeManager time, int days)
        {
            Time.deltaTime = 1f;
            for (int i = 0; i < days; i++)
                time.Work();
        }

        [Fact]
        public void Calendar_RollsMonthsAndYears_OnlyInWorkState()
        {
            TimeManager time = NewTime(1, 12, 30);
            int months = 0, years = 0;
            time.OnMonthChange += () => months++;
            time.OnYearChange += () => years++;

            _stage.State = StageState.Popup;
            Days(time, 5);
            Assert.Equal(30, time.CurrentDay);

            _stage.State = StageState.Work;
            Time.deltaTime = 5f;
            time.Work();
            Assert.Equal(31, time.CurrentDay);
            Days(time, 1);
            Assert.Equal((2, 1, 1, 1, 1), (time.CurrentYear, time.CurrentMonth, time.CurrentDay, months, years));
            Days(time, 31 + 28);
            Assert.Equal((2, 3, 1, 3), (time.CurrentYear, time.CurrentMonth, time.CurrentDay, months));
        }

        [Fact]
        public void Money_NeverBelowZero_AndLoanRepaidMonthly()
        {
            SchoolInfo school = new SchoolInfo(NewTime(1, 7, 1));
            school.Init("测试中学");
            school.IncreaseMoney(500);
            Assert.False(school.DecreaseMoney(501));
            Assert.Equal(500, school.Money);
            Assert.True(school.DecreaseMoney(500));
            Assert.Equal(0, school.Money);

            school.AddLoan(1000, 300);
            Assert.Equal(1000, school.Money);
            Assert.False(school.CanLoan());
            List<int> fees = new List<int>();
            while (school.GetLoanFee() > 0)
            {
                fees.Add(school.GetLoanFee());
                Assert.True(school.DecreaseMoney(school.GetLoanFee()));
                school.PayLoanFee();
            }
            Assert.Equal(new[] { 300, 300, 300, 100 }, fees);
            Assert.Equal((0, 0, 0L), (school.RestLoan, school.MonthLoan, school.Money));
            Assert.True(school.CanLoan());
        }

        [Fact]
        public void Prestige_CrossingBand_ChangesLevelOnce()
        {
            SchoolInfo school = new SchoolInfo(NewTime(1, 7, 1));
            school.Init("测试中学");
            List<int> olds = new List<int>();
            school.OnLevelChange += v => olds.Add(v);
            int old_level = school.Level;
            SchoolLevel next = ConfManager.Instance.SchoolLevels.Values
                .Where(l => l.prestige > school.Prestige).OrderBy(l => l.prestige).First();

            school.IncreaseRepute(next.prestige - school.Prestige);
            school.CalcPrestige();
            Assert.Equal(next.level, school.Level);
            Assert.Equal(new[] { old_level }, olds);
        }

        [Fact]
        public void PlayedSchool_SurvivesPackAndInit()
        {
            TimeManager time = NewTime(1, 7, 1);
            SchoolInfo school = new SchoolInfo(time);
            school.Init("测试中学");
            school.IncreaseMoney(100000);
            school.IncreaseRepute(30);
            school.AddLoan(5000, 1000);
            school.StudentInfo.EnterEnroll();
            foreach (int level in ConfManager.Instance.StudentLevels.Keys)
                school.StudentInfo.AppendStudent(0, level, StudentSkill.None, 20);
            school.TeachStart(true);
            school.CourseInfo.SetCourse(1, ConfManager.Instance.TeachSubjects.Values.ToDictionary(s => s.id, s => s.less_count));
            school.HardwareInfo.BuildHardware(ConfManager.Instance.HardwareKinds.Keys.First(), ConfManager.Instance.HardwareKinds.Values.First().Levels[0]);
            _stage.State = StageState.Work;
            Days(time, 100);

            string packed = Canon(MiniJson.jsonDecode(MiniJson.jsonEncode(school.Pack())));
            SchoolInfo loaded = new SchoolInfo(NewTime(time.CurrentYear, time.CurrentMonth, time.CurrentDay));
            int events = 0;
            loaded.OnLevelChange += v => events++;
            loaded.Init(MiniJson.jsonDecode(MiniJson.jsonEncode(school.Pack())) as Hashtable);

            Assert.Equal(packed, Canon(MiniJson.jsonDecode(MiniJson.jsonEncode(loaded.Pack()))));
            Assert.Equal((school.Prestige, school.Level, 0), (loaded.Prestige, loaded.Level, events));
            Assert.True(school.StudentInfo.GetGradeInfo(1).GetTotalStudy() > 0);
        }

        // 键排序后的文本，比较两次打包的内容
        static string Canon(object o)
        {
            if (o is Hashtable t)
                return "{" + string.Join(",", t.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, System.StringComparer.Ordinal).Select(k => k + ":" + Canon(t[k]))) + "}";
            if (o is ArrayList a)
                return "[" + string.Join(",", a.Cast<object>().Select(Canon).OrderBy(s => s, System.StringComparer.Ordinal)) + "]";
            return o == null ? "null" : o.ToString();
        }
    }
}
