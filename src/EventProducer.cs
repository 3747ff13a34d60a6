/*
 * Drives registered event triggers on each tick from configuration. Point triggers fire on
 * matching dates, fixed triggers start, run and stop across a date window, and employ triggers run
 * while their teacher is employed. Triggers are looked up by config key in a name-keyed dictionary
 * filled through RegisterTrigger. Each config entry is wrapped in its own try/catch, so one bad
 * entry only logs an error. Pack and Init save and restore each trigger's IsWork flag as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Event;
using HeadMaster.Base;

public class EventProducer : IEventProducer {

    private StageManager _stage_manager;

    private Dictionary<string, EventTrigger> _trigger_dict;

    public EventProducer(StageManager manager)
    {
        _stage_manager = manager;
        _trigger_dict = new Dictionary<string, EventTrigger>();
    }

    public void Work()
    {
        // Point triggers run before fixed and employ triggers within the same tick.
        WorkPoint();
        WorkFixed();
        WorkEmploy();

    }

    private void WorkFixed()
    {
        EventTrigger trigger;
        int month = _stage_manager.SchoolInfo.TimeManager.CurrentMonth;
        int day = _stage_manager.SchoolInfo.TimeManager.CurrentDay;
        foreach(TriggerFixed o in ConfManager.Instance.TriggerFixeds)
        {
            try
            {
                // Config keys with no registered trigger are logged by key and skipped.
                if (!_trigger_dict.ContainsKey(o.key))
                {
                    Debug.LogError(o.key);
                    continue;
                }
                if(month == o.begin_month && day == o.begin_day) {
                    trigger = _trigger_dict[o.key];
                    trigger.Start();
                } else if(month == o.end_month && day == o.end_day) {
                    trigger = _trigger_dict[o.key];
                    trigger.Stop();
                }else {

                    // A window that wraps past December is shifted by a year. With begin 11 and
                    // end 2, e becomes 14 and January becomes 13, so 13 > 11 and 13 < 14 calls
                    // Work. May becomes 17 and falls outside.
                    int m = month;
                    int e = o.end_month;
                    if(o.begin_month > o.end_month) {
                        e += 12; // 12月跨度一年，例如从11月跨12月到2月
                        if(m < o.begin_month) {
                            m += 12; // 1-2月提升一年
                        }
                    }

                    // Work runs only strictly between the begin and end dates, since the begin and
                    // end days themselves were handled by Start and Stop above. Example: begin
                    // 3/10, end 5/20 and date 4/1 give 4 > 3 and 4 < 5.
                    if ((m == o.begin_month && day > o.begin_day) || m > o.begin_month)
                    {
                        if((m == e && day < o.end_day) || m < e) {
                            trigger = _trigger_dict[o.key];
                            trigger.Work();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    private void WorkPoint()
    {
        EventTrigger trigger;
        int year = _stage_manager.SchoolInfo.TimeManager.CurrentYear;
        int month = _stage_manager.SchoolInfo.TimeManager.CurrentMonth;
        int day = _stage_manager.SchoolInfo.TimeManager.CurrentDay;
        foreach(TriggerPoint o in ConfManager.Instance.TriggerPoints)
        {
            try
            { 
                if (!_trigger_dict.ContainsKey(o.key))
                {
                    Debug.LogError(o.key);
                    continue;
                }

                // A positive year acts as a period: with year 4, year 8 passes and year 9 is
                // skipped. A value of zero or below matches every year.
                if(o.year > 0 && year % o.year != 0) {
                    continue;
                }

                // Each match runs Start, Work and Stop back to back within one tick.
                if(month == o.month && day == o.day) {
                    trigger = _trigger_dict[o.key];
                    trigger.Start();
                    trigger.Work();
                    trigger.Stop();
                } else if(0 > o.month && day == o.day) {
                    trigger = _trigger_dict[o.key];
                    trigger.Start();
                    trigger.Work();
                    trigger.Stop();
                } else if(0 > o.month && 0 > o.day) {
                    trigger = _trigger_dict[o.key];
                    trigger.Start();
                    trigger.Work();
                    trigger.Stop();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    private void WorkEmploy() {

        EventTrigger trigger;
        foreach(EmployItem o in ConfManager.Instance.EmployItems.Values)
        {
            try
            {
                // Items without a trigger, or whose teacher is not employed, are skipped. A
                // trigger name missing from the dictionary throws, and the catch logs it.
                if(o.trigger == null)
                    continue;
                if(!_stage_manager.SchoolInfo.TeacherInfo.IsEmploy(o.id))
                    continue;
                trigger = _trigger_dict[o.trigger];
                // Start is called while the trigger reports IsWork false, and Work once it reports
                // true.
                if(!trigger.IsWork) {
                    trigger.Start();
                } else {
                    trigger.Work();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }
    }

    public void StopEmploy(int id)
    {
        EmployItem config = ConfManager.Instance.EmployItems[id];
        // Only stops when the item names a trigger that is registered.
        if (config != null && config.trigger != null && _trigger_dict.ContainsKey(config.trigger))
        {
            _trigger_dict[config.trigger].Stop();
        }
    }

    public void Reset()
    {
        foreach(EventTrigger o in _trigger_dict.Values)
        {
            // Only the flags are cleared; the trigger registrations stay.
            o.IsWork = false;
        }
    }

    public void Init(Hashtable table)
    {
        Reset();

        if(table == null) {
            return;
        }

        if(table.ContainsKey("flags")) {
            string key;
            foreach(DictionaryEntry kv in (table["flags"] as Hashtable)) {
                key = kv.Key.ToString();
                if(_trigger_dict.ContainsKey(key)) {
                    // Saved keys with no registered trigger are ignored. Values are the strings
                    // written by Pack and read back with bool.Parse.
                    _trigger_dict[key].IsWork = bool.Parse(kv.Value.ToString());
                }
            }
        }
    }

    public Hashtable Pack()
    {
        Hashtable table = new Hashtable();
        Hashtable flags = new Hashtable();
        foreach(KeyValuePair<string, EventTrigger> kv in _trigger_dict) {
            flags[kv.Key] = kv.Value.IsWork.ToString();
        }
        table["flags"] = flags;
        return table;
    }

    public EventTrigger GetEventTrigger(string name)
    {
        if (_trigger_dict.ContainsKey(name))
        {
            return _trigger_dict[name];
        }
        return null;
    }

    public void RegisterTrigger(string name, EventTrigger trigger)
    {
        // Registering a name again replaces the earlier trigger.
        _trigger_dict[name] = trigger;
    }

    public void UnRegisterTrigger(string name)
    {
        _trigger_dict.Remove(name);
    }

}
