/*
 * Splits the exam season into four triggers: begin, score, result and end. Each one queues named
 * events only when GetHigh3 finds third-year grade info. The score and result stages also require
 * HTestData.State to be In, and they generate exam data before raising anything. Raise appends in
 * call order, so the order of calls within one OnWork is the order the events sit in the queue.
 */
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考触发器基类：只在有三年级（高考未结束）时发事件
    /// </summary>
    public class HighTestTrigger : CommonTrigger
    {
        public HighTestTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        /// <summary>
        /// A null result means there is no third-year grade, and every subclass then queues
        /// nothing.
        /// </summary>
        protected GradeInfo GetHigh3()
        {
            return _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, false);
        }

        /// <summary>
        /// Queues a bare event with only a name; no arguments are attached.
        /// </summary>
        protected void Raise(string name)
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = name;
            _event_manager.AppendEvent(e);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 高考开始
    /// </summary>
    public class HighTestBeginTrigger : HighTestTrigger
    {
        public HighTestBeginTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if (GetHigh3() != null)
                Raise("HighTestBegin");
        }
    }

    /// <summary>
    /// 高考出分：生成成绩后通知，出了状元另发红榜事件
    /// </summary>
    public class HighTestScoreTrigger : HighTestTrigger
    {
        public HighTestScoreTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            GradeInfo info = GetHigh3();
            // The exam state must be In. Any other state returns before GenerateHTest, so scores
            // are not produced.
            if (info == null || info.HTestData.State != HTestState.In)
                return;
            // Generation runs before HTestData.First is read, because that flag is checked only
            // after scores exist.
            info.GenerateHTest();
            Raise("HighTestScore");
            if (info.HTestData.First)
                Raise("HighTestFirst");
        }
    }

    /// <summary>
    /// 高考录取：生成录取后依次发 录取、名校、奖励、宣传、上级奖励 事件（队列顺序即显示顺序）
    /// </summary>
    public class HighTestResultTrigger : HighTestTrigger
    {
        public HighTestResultTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            GradeInfo info = GetHigh3();
            if (info == null || info.HTestData.State != HTestState.In)
                return;
            // Admissions are generated and prestige is recalculated before any result event is
            // queued.
            info.GenerateAdmit();
            _school_info.CalcPrestige();
            Raise("HighTestResult");
            // Sums every entry in each dictionary; for example, UnivDict {1:2, 3:1} gives univ =
            // 3. Only whether each sum is positive is used below.
            int univ = 0, admit = 0;
            foreach (int n in info.HTestData.UnivDict.Values)
                univ += n;
            foreach (int n in info.HTestData.AdmitDict.Values)
                admit += n;
            if (univ > 0)
                Raise("HighTestElite");
            if (admit > 0)
            {
                Raise("HighTestBonus");
                Raise("HighTestSpread");
            }
            // Queued whenever the guard passes, even when both sums are zero, so it always ends
            // the sequence.
            Raise("OrganBonus");
        }
    }

    /// <summary>
    /// 高考结束
    /// </summary>
    public class HighTestEndTrigger : HighTestTrigger
    {
        public HighTestEndTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if (GetHigh3() != null)
                Raise("HighTestEnd");
        }
    }
}
