/*
 * Gates a periodic check-and-act cycle behind an on/off flag. Start sets the flag and runs
 * OnStart. Work calls OnWork only while the flag is set and OnCheck returns true. Stop runs OnStop
 * before clearing the flag.
 */
using HeadMaster.Data;
using UnityEngine;

namespace HeadMaster.Event
{
    public abstract class EventTrigger
    {
        bool _is_work;
        protected SchoolInfo _school_info;
        protected IEventManager _event_manager;

        public EventTrigger(SchoolInfo school, IEventManager manager)
        {
            _is_work = false;
            _school_info = school;
            _event_manager = manager;
        }

        public bool IsWork
        {
            get { return _is_work; }
            // Setting the flag directly skips OnStart and OnStop.
            set { _is_work = value; }
        }
        public void Start()
        {
            _is_work = true;
            OnStart();
        }
        public void Work()
        {
            if (!_is_work)
            {
                return;
            }

            if (OnCheck())
            {
                OnWork();
            }
        }
        public void Stop()
        {
            OnStop();
            _is_work = false;
        }

        protected abstract void OnStart();
        protected abstract void OnWork();
        protected abstract void OnStop();
        protected abstract bool OnCheck();
    }
}
