/*
 * Prompt and refresh callback signatures, plus enums for hardware state, school subjects and test
 * state.
 */
using System;

namespace HeadMaster.Data
{
    public delegate void PromptEvent(String info);
    public delegate void RefreshEvent();
    public enum HardwareState
    {
        Normal = 1,
        Build = 2,
        Upgrade = 3,
        Aging = 4,
        Renew = 5,
    }
    
    public enum StudentSkill
    {
        /// <summary>
        /// Zero is the default for an unset StudentSkill, and the subjects run from 1 to 15.
        /// </summary>
        None = 0,
        Chinese = 1,
        Math = 2,
        English = 3,
        Physics = 4,
        Chemistry = 5,
        Biology = 6,
        Polity = 7,
        History = 8,
        Geography = 9,
        Sport = 10,
        Music = 11,
        Art = 12,
        Informatics = 13,
        Dance = 14,
        Act = 15,
    }
    
    public enum HTestState
    {
        None  = 0,
        In    = 1,
        Over  = 2,
        /// <summary>
        /// Normal is an alias for None, so both are 0 and are the default value.
        /// </summary>
        Normal = None,
    }
}
