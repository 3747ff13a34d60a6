/*
 * Queues pending game events and shows them one at a time through handlers registered by name,
 * switching the stage between the Work and Popup states. Work calls HandleStart on each tick. A
 * dispatched event holds the busy flag until DelocEvent returns it to the pool and starts
 * HandleOver, which clears the flag, after a delay if more events are waiting. Events are recycled
 * through a free queue, and Pack and Init save and restore the pending list.
 */
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Event;


public class EventManager : IEventManager
{

    /// <summary>
    /// True from dispatch until HandleOver finishes; while it is set, no further event is dequeued.
    /// </summary>
    private bool _handle_flag;
    private EventInfo _handle_event;
    private StageManager _stage_manager;

    private Queue<EventInfo> _use_event_queue;
    private Queue<EventInfo> _free_event_queue;

    private Dictionary<string, EventHandler> _handler_dict;

    public EventManager(StageManager manager)
    {
        _handle_flag = false;
        _handle_event = null;
        _stage_manager = manager;

        _use_event_queue = new Queue<EventInfo>();
        _free_event_queue = new Queue<EventInfo>();
        _handler_dict = new Dictionary<string, EventHandler>();
    }

    public void Work()
    {

        // Outside the Popup and Work states the manager leaves the stage untouched, so events wait
        // in the queue.
        if(_stage_manager.State != StageState.Popup && _stage_manager.State != StageState.Work) {
            return;
        }

        if(HandleStart()) {
            _stage_manager.State = StageState.Popup;
        } else {
            _stage_manager.State = StageState.Work;
        }

    }

    private bool HandleStart() {

        // 正在处理
        if(_handle_flag)
        {
            return true;
        } 
        else 
        {

            // Events with no registered handler are logged and dropped, and the loop moves on to
            // the next one. An empty queue, or one where no event has a handler, ends with false.
            while(_use_event_queue.Count > 0) {
                _handle_event = _use_event_queue.Dequeue();
                EventHandler handler = GetEventHandler(_handle_event._name);
                if(handler == null) {
                    UnityEngine.Debug.LogWarning("MsgManager:没有找到事件" + _handle_event._name + "对应处理函数");
                    _handle_event = null;
                    continue;
                }
                _handle_flag = true;
                handler.Handle(_handle_event);
                return true;
            }

        }

        return false;
    }

    private System.Collections.IEnumerator HandleOver() {
        _handle_event = null;
        // The pause only happens when another event is queued, so a lone event releases the flag
        // at once; the next Work tick then pops whatever was appended meanwhile.
        if (_use_event_queue.Count > 0) {
            yield return new UnityEngine.WaitForSeconds(StageManager.Instance.PopupInter);
        }
        _handle_flag = false;
    }

    public void Reset()
    {
        _handle_flag = false;
        _handle_event = null;

        // Pending events are reset and returned to the free pool rather than discarded, so
        // AllocEvent can reuse them.
        while(_use_event_queue.Count > 0) {
            EventInfo info = _use_event_queue.Dequeue();
            info.Reset();
            _free_event_queue.Enqueue(info);
        }
    }

    public void Init(System.Collections.Hashtable table)
    {
        Reset();

        if(table == null) {
            return;
        }

        if(table.ContainsKey("uselist")) {
            EventInfo info;
            foreach(object v in (table["uselist"] as System.Collections.ArrayList)) {
                info = AllocEvent();
                info.Init(v as System.Collections.Hashtable);
                AppendEvent(info);
            }
        }
    }

    public System.Collections.Hashtable Pack()
    {
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        System.Collections.Hashtable table = new System.Collections.Hashtable();
        // The event being shown is packed first, so after Init it is requeued ahead of the rest
        // and shown again.
        if(_handle_event != null) {
            list.Add(_handle_event.Pack());
        }
        foreach(EventInfo info in _use_event_queue) {
            list.Add(info.Pack());
        }
        table["uselist"] = list;
        return table;
    }

    public EventInfo AllocEvent()
    {
        // Reuses a pooled event when one exists and creates a new one otherwise.
        if(_free_event_queue.Count > 0) {
            return _free_event_queue.Dequeue();
        } else {
            return new EventInfo();
        }
    }

    public void DelocEvent(EventInfo info)
    {
        info.Reset();
        _free_event_queue.Enqueue(info);
        // Releasing an event is what ends its handling: the coroutine clears the busy flag that
        // HandleStart set.
        _stage_manager.StartCoroutine(HandleOver());
    }

    public void AppendEvent(EventInfo info)
    {
        _use_event_queue.Enqueue(info);
    }

    public EventInfo RemoveEvent()
    {
        if(_use_event_queue.Count > 0) {
            return _use_event_queue.Dequeue();
        } else {
            return null;
        }
    }

    public EventHandler GetEventHandler(string name)
    {
        if (_handler_dict.ContainsKey(name))
        {
            return _handler_dict[name];
        }
        return null;
    }

    public void RegisterHandler(string name, EventHandler handler)
    {
        // Registering a name again replaces the earlier handler.
        _handler_dict[name] = handler;
    }

    public void UnRegisterHandler(string name)
    {
        _handler_dict.Remove(name);
    }

}
