/*
 * Hands out and takes back EventInfo objects, queues them with append and remove, and keeps a
 * registry of handlers by name. Its state goes in as a Hashtable through Init and comes out as one
 * through Pack.
 */
using System.Collections;

namespace HeadMaster.Event
{
    public interface IEventManager
    {
        void Reset();
        void Init(Hashtable table);
        Hashtable Pack();
        EventInfo AllocEvent();
        void DelocEvent(EventInfo info);
        void AppendEvent(EventInfo info);
        EventInfo RemoveEvent();
        EventHandler GetEventHandler(string name);
        void RegisterHandler(string name, EventHandler handler);
        void UnRegisterHandler(string name);
    }
}
