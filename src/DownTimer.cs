/*
 * Counts down whole seconds with one coroutine. StartTimer cancels any running countdown and ticks
 * once right away. It then ticks after each second until the count reaches zero, and calls finish.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 倒计时：每秒回调一次，到0时回调结束
/// </summary>
public class DownTimer : MonoBehaviour
{
    private int _rest_time;
    private Coroutine _coroutine;

    /// <summary>
    /// 剩余秒数
    /// </summary>
    public int RestTime
    {
        get { return _rest_time; }
    }

    /// <summary>
    /// 开始计时，替换正在运行的计时
    /// </summary>
    public void StartTimer(int time, UnityAction on_tick, UnityAction on_finish)
    {
        StopTimer();
        _rest_time = time;
        // StartTimer(3) ticks at 3, 2, 1 and 0, four ticks in all, then finishes.
        on_tick();
        _coroutine = StartCoroutine(CountDown(on_tick, on_finish));
    }

    /// <summary>
    /// 停止计时，不回调
    /// </summary>
    public void StopTimer()
    {
        // Does nothing when no countdown is running.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
            _coroutine = null;
        }
    }

    private IEnumerator CountDown(UnityAction on_tick, UnityAction on_finish)
    {
        while (_rest_time > 0)
        {
            yield return new WaitForSeconds(1f);
            _rest_time--;
            on_tick();
        }
        // 先清除状态：结束回调会经Finish再调用StopTimer
        _coroutine = null;
        on_finish();
    }
}
