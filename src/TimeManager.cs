using UnityEngine;
using HeadMaster.Base;

/// <summary>
/// Game calendar. Work runs every frame from StageManager.Update and advances at most one day per
/// call, and only while the stage is in the Work state, so a popup raised by a day's triggers stops
/// the clock before the next day. Months have their common-year lengths; month 12 rolls over into
/// the next year.
/// </summary>
public class TimeManager : ITimeManager
{
    private static readonly int[] MonthDays = { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };

    private StageManager _manager;
    // 每天的秒数
    private float _day_seconds;
    // 累计时间
    private float _elapsed;
    private int _year;
    private int _month;
    private int _day;

    public TimeManager(StageManager manager, float day_seconds)
    {
        _manager = manager;
        _day_seconds = day_seconds;
        _year = 1;
        _month = 1;
        _day = 1;
    }

    public int CurrentYear { get { return _year; } }
    public int CurrentMonth { get { return _month; } }
    public int CurrentDay { get { return _day; } }

    public event TimeEvent OnDayChange;
    public event TimeEvent OnMonthChange;
    public event TimeEvent OnYearChange;

    // 设置日期，不触发事件
    public void Init(int year, int month, int day)
    {
        _year = year;
        _month = month;
        _day = day;
        _elapsed = 0;
    }

    // 设置速度
    public void Set(float day_seconds)
    {
        _day_seconds = day_seconds;
    }

    public void Work()
    {
        if (_manager.State != StageState.Work)
            return;
        _elapsed += Time.deltaTime;
        if (_elapsed < _day_seconds)
            return;
        _elapsed -= _day_seconds;
        NextDay();
    }

    /// <summary>
    /// The date is updated first; then the year, month and day events fire in that order, so the
    /// day handlers (triggers, the day-1 autosave) see the month already processed.
    /// </summary>
    private void NextDay()
    {
        bool month_flag = false, year_flag = false;
        if (++_day > MonthDays[_month - 1])
        {
            _day = 1;
            month_flag = true;
            if (++_month > 12)
            {
                _month = 1;
                year_flag = true;
                _year++;
            }
        }
        if (year_flag && OnYearChange != null) OnYearChange();
        if (month_flag && OnMonthChange != null) OnMonthChange();
        if (OnDayChange != null) OnDayChange();
    }

    // 编码为一个整数：年*10000 + 月*100 + 日
    public int EncodeTime()
    {
        return _year * 10000 + _month * 100 + _day;
    }

    public void DecodeTime(int time, out int year, out int month, out int day)
    {
        year = time / 10000;
        month = time / 100 % 100;
        day = time % 100;
    }
}
