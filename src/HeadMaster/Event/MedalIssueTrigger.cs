/*
 * Walks every configured medal and asks StudentInfo.GenerateMedal whether it is earned. Each medal
 * that returns true queues its own MedalIssue event with that medal's id, so one pass can queue
 * several events or none.
 */
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 奖牌颁发触发器：每种奖牌按技能积累判定，获得的各发一个 MedalIssue
    /// </summary>
    public class MedalIssueTrigger : CommonTrigger
    {
        public MedalIssueTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            foreach (StudentMedal conf in ConfManager.Instance.StudentMedals.Values)
            {
                // A false result skips this medal with no event.
                if (!_school_info.StudentInfo.GenerateMedal(conf))
                    continue;
                EventInfo e = _event_manager.AllocEvent();
                e._name = "MedalIssue";
                e._args["id"] = conf.id;
                _event_manager.AppendEvent(e);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
