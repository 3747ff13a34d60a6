/*
 * Base for popup-driven events. Handle shows the panel, stores the event and passes it to the
 * subclass. Finish lets the subclass clean up, returns the event to the manager and hides the
 * panel. Subclasses must set _popup_msg before Handle runs, because Handle reads its sound first.
 */
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;

namespace HeadMaster.Event
{
    public abstract class EventHandler
    {
        protected EventInfo _event_info;
        protected GameObject _show_panel;
        protected SchoolInfo _school_info;
        protected PopupMsg _popup_msg;
        protected PopupControl _popup_control;
        protected IEventManager _event_manager;

        public EventHandler(GameObject panel, SchoolInfo school, IEventManager manager)
        {
            _popup_msg = null;
            _event_info = null;
            _show_panel = panel;
            _school_info = school;
            _event_manager = manager;
            _popup_control = panel.GetComponent<PopupControl>();
        }

        public void Handle(EventInfo info)
        {
            _popup_control.PlaySound(_popup_msg.sound);
            _show_panel.SetActive(true);
            // Stored before OnHandle so that button callbacks wired there can still read the event
            // later.
            _event_info = info;
            OnHandle(info);
        }

        public void Finish()
        {
            OnFinish();
            // Called before _event_info is cleared so the manager receives the event being
            // finished.
            _event_manager.DelocEvent(_event_info);
            _show_panel.SetActive(false);
            _event_info = null;
        }

        protected abstract void OnHandle(EventInfo info);
        protected abstract void OnFinish();
    }
}
