/*
 * Scans the configured student tests on each OnWork call and handles every test dated to the
 * current month and day whose start year has been reached. For each such test it generates scores,
 * then appends an Examine event, plus an ExamineBonus event when the test has a nonzero reward.
 * Several tests sharing a date each produce their own events.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// 月考事件触发
    /// </summary>
    public class ExamineTrigger : CommonTrigger
    {
        public ExamineTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            EventInfo info;
            int year = _school_info.TimeManager.CurrentYear;
            int month = _school_info.TimeManager.CurrentMonth;
            int day = _school_info.TimeManager.CurrentDay;
            foreach(StudentTest test in ConfManager.Instance.StudentTests.Values)
            {
                // A test fires on its month and day from its start_year onward; earlier years skip
                // it.
                if(test.start_year > year)
                    continue;
                if(test.month != month || test.day != day)
                    continue;
                _school_info.StudentInfo.GenerateScore(test.id, _school_info.TimeManager.CurrentYear); //生成成绩
                info = _event_manager.AllocEvent();
                info._name = "Examine";
                info._args["id"] = test.id;
                _event_manager.AppendEvent(info); //添加事件
                //生成奖励
                if(test.reward != 0)
                {
                    info = _event_manager.AllocEvent();
                    info._name = "ExamineBonus";
                    info._args["id"] = test.id;
                    _event_manager.AppendEvent(info);
                }
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
