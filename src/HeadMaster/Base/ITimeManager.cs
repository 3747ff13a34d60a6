/*
 * Read-only current year, month and day, plus parameterless events for day, month and year
 * changes.
 */
using System;

namespace HeadMaster.Base
{
    public delegate void TimeEvent();

    public interface ITimeManager
    {
        Int32 CurrentYear { get; }
        Int32 CurrentMonth { get; }
        Int32 CurrentDay { get; }
        event TimeEvent OnDayChange;
        event TimeEvent OnMonthChange;
        event TimeEvent OnYearChange;
    }
}
