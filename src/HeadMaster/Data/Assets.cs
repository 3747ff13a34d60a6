/*
 * Change-notification delegates, each carrying one Int32, Int64 or String value.
 */
using System;

namespace HeadMaster.Data
{
    public delegate void ChangeEvent(Int32 value);
    public delegate void ChangeLEvent(Int64 value);
    public delegate void ChangeSEvent(String value);
}
