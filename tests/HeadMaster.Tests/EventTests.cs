using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Event;
using Xunit;

namespace HeadMaster.Tests
{
    /// <summary>
    /// Trigger rules that a played school year does not reach: retirement (decades away) and
    /// study promotions (need accumulated study points).
    /// </summary>
    public class EventTests
    {
        // Collects the events a trigger raises.
        class QueueManager : IEventManager
        {
            public List<EventInfo> Events = new List<EventInfo>();
            public void Reset() { }
            public void Init(Hashtable table) { }
            public Hashtable Pack() { return null; }
            public EventInfo AllocEvent() { return new EventInfo(); }
            public void DelocEvent(EventInfo info) { }
            public void AppendEvent(EventInfo info) { Events.Add(info); }
            public EventInfo RemoveEvent() { return null; }
            public EventHandler GetEventHandler(string name) { return null; }
            public void RegisterHandler(string name, EventHandler handler) { }
            public void UnRegisterHandler(string name) { }
        }

        static SchoolInfo NewSchool(int month, int day)
        {
            ConfManager.Instance.Init();
            TimeManager time = new TimeManager(null, 1f);
            time.Init(5, month, day);
            SchoolInfo school = new SchoolInfo(time);
            school.Init("测试中学");
            return school;
        }

        [Fact]
        public void RetireRaisesCountThenRecommendationPerLevelBySubject()
        {
            SchoolInfo school = NewSchool(7, 31);
            QueueManager manager = new QueueManager();
            TeacherRetireTrigger trigger = new TeacherRetireTrigger(school, manager);
            trigger.Start(); trigger.Work(); trigger.Stop();
            Assert.Empty(manager.Events);

            TeacherLevel tl = ConfManager.Instance.TeacherLevels.Values.First(l => ConfManager.Instance.TeacherLevels.ContainsKey(l.recom_level));
            int birth = school.TimeManager.CurrentYear - tl.retire_age;
            school.TeacherInfo.AppendTeacher(tl.level, 1, birth);
            school.TeacherInfo.AppendTeacher(tl.level, 1, birth);
            school.TeacherInfo.AppendTeacher(tl.level, 2, birth);
            trigger.Start(); trigger.Work(); trigger.Stop();

            Assert.Equal(new[] { "TeacherRetire", "TeacherRecom" }, manager.Events.Select(e => e._name));
            Assert.Equal(3, manager.Events[0]._args["count"]);
            Assert.Equal(tl.level, manager.Events[1]._args["level"]);
            Assert.Equal(3, manager.Events[1]._args["count"]);
            Dictionary<int, int> subs = HashCodeTool.Decode(manager.Events[1]._args["info"] as Hashtable);
            Assert.Equal(new Dictionary<int, int> { { 1, 2 }, { 2, 1 } }, subs);
        }

        [Fact]
        public void StudyPointsPromoteOnePerUpLimitSplitOverSkills()
        {
            SchoolInfo school = NewSchool(10, 17);
            StudentLevel sl = ConfManager.Instance.StudentLevels.Values.First(l => l.up_next >= 0 && l.up_limit > 0);
            school.StudentInfo.EnterEnroll();
            school.StudentInfo.EnterNewYear();
            school.StudentInfo.AppendStudent(1, sl.level, StudentSkill.Math, 1);
            school.StudentInfo.AppendStudent(1, sl.level, StudentSkill.Art, 3);
            // 4 students * 0.625 up_limit = 2.5 up_limit: two promotions
            school.StudentInfo.GetGradeInfo(1).UpdStudyPoint(sl.up_limit * 0.625f, false);

            QueueManager manager = new QueueManager();
            FirstTeachTrigger trigger = new FirstTeachTrigger(school, manager);
            trigger.Start();
            trigger.Work();

            Assert.Equal(new[] { "FirstTeachStart", "StudyUpWork" }, manager.Events.Select(e => e._name));
            ArrayList list = manager.Events[1]._args["info"] as ArrayList;
            Assert.All(list.Cast<Hashtable>(), h => Assert.Equal(sl.level, h["level"]));
            Assert.Equal(2, list.Cast<Hashtable>().Sum(h => (int)h["count"]));
            Assert.Equal(new[] { (int)StudentSkill.Math, (int)StudentSkill.Art }, list.Cast<Hashtable>().Select(h => (int)h["skill"]));
        }
    }
}
