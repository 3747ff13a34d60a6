/*
 * Three triggers share the school's ExpendFlag. ExpendAddTrigger acts only when the Advert payment
 * is recorded, and it either starts a sponsorship with an ExpendAdd event or sets ExpendFlag.
 * ExpendPayTrigger appends ExpendPay while that flag is set. ExpendWarnTrigger appends ExpendWarn
 * when the Advert payment is absent.
 */
using UnityEngine;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class ExpendAddTrigger : CommonTrigger
    {
        public ExpendAddTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if(!PayControl.Instance.IsPay(PayType.Advert))
                return;
            // SponsorFlag is set before the event is appended. When sponsoring is not possible,
            // ExpendFlag is set instead for ExpendPayTrigger to pick up.
            if(_school_info.ActivityInfo.CanSponsor())
            {
                _school_info.ActivityInfo.SponsorFlag = true;
                EventInfo e = _event_manager.AllocEvent();
                e._name = "ExpendAdd";
                e._args["level"] = 3;
                _event_manager.AppendEvent(e);
            }
            else _school_info.ExpendFlag = true;
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    public class ExpendWarnTrigger : CommonTrigger
    {
        public ExpendWarnTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if(!PayControl.Instance.IsPay(PayType.Advert))
            {
                EventInfo event_info = _event_manager.AllocEvent();
                event_info._name = "ExpendWarn";
                _event_manager.AppendEvent(event_info);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    public class ExpendPayTrigger : CommonTrigger
    {
        public ExpendPayTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            // The flag is not cleared here, so ExpendPay is appended on every OnWork call while it
            // stays set.
            if(_school_info.ExpendFlag)
            {
                EventInfo event_info = _event_manager.AllocEvent();
                event_info._name = "ExpendPay";
                _event_manager.AppendEvent(event_info);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
