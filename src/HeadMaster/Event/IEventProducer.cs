/*
 * Keeps a registry of event triggers by name, with state going in and out as a Hashtable through
 * Init and Pack.
 */
using System.Collections;

namespace HeadMaster.Event
{
    public interface IEventProducer
    {
        void Reset();
        void Init(Hashtable table);
        Hashtable Pack();
        EventTrigger GetEventTrigger(string name);
        void RegisterTrigger(string name, EventTrigger trigger);
        void UnRegisterTrigger(string name);
    }
}
