/*
 * Enums for prompt and popup buttons, playback modes and stage states. The empty HeadMaster.Kit
 * declaration defines that namespace for the using directive above.
 */
using HeadMaster.Kit;
using UnityEngine;
using System;
using admob;
using HeadMaster;
using HeadMaster.Base;

public enum PromptButton
{
    Left,
    Right,
    Middle
}

public enum PopupButton
{
    Left,
    Right,
    Middle
}

public enum PlayType
{
    None,
    Order,
    Repeat,
    Random
}

public enum StageState
{
    Init,
    Guide,
    Work,
    Pause,
    Popup,
	Special,
	Prepare
}

namespace HeadMaster.Kit { }
