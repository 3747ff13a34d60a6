/*
 * Shows the ShowSprites images one after another in ShowImage, fading each in and then out, for as
 * long as the component is enabled. OnEnable starts the LoopShow coroutine and OnDisable stops it.
 * TimeManager_OnDayChange separately steps the displayed sprite forward through the array using
 * _sprite_index, wrapping back to the first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 图片跑马灯
/// </summary>
public class ImageControl : MonoBehaviour {

    #region Public Fields

    /// <summary>
    /// 展示图片
    /// </summary>
    public Image ShowImage;

    /// <summary>
    /// 展示的图片
    /// </summary>
    public Sprite[] ShowSprites;

    #endregion


    #region Private Fields

    /// <summary>
    /// 图片集合索引
    /// </summary>
    private int _sprite_index;

    /// <summary>
    /// 展示协程
    /// </summary>
    private Coroutine _show_coroutine;

    #endregion


    #region Private Methods

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        _sprite_index       = 0;
        _show_coroutine     = null;
    }

    // Update is called once per frame
    private void Update ()
    {
        
	}

    /// <summary>
    /// OnEnable
    /// </summary>
    private void OnEnable()
    {
        // OnDisable stops this coroutine and clears the handle, so re-enabling starts one fresh
        // loop instead of stacking a second.
        _show_coroutine     = StartCoroutine(LoopShow());
    }

    /// <summary>
    /// OnDisable
    /// </summary>
    private void OnDisable()
    {
        if (_show_coroutine != null)
        {
            StopCoroutine(_show_coroutine);
            _show_coroutine = null;
        }
    }


    //渐渐显示图片
    /// <summary>
    /// fade
    /// </summary>
    private IEnumerator LoopShow()
    {
        // Alpha starts at 0.4 and rises in 30 steps of 0.01, one every 0.1 s, reaching about 0.7
        // after 3 s. It then falls the same way back to about 0.4, so each sprite takes about 6 s.
        // The same color value carries over from one sprite to the next.
        float start_a       = 0.4f;
        Color color         = new Color(1, 1, 1, start_a);
        // With no sprites the coroutine ends at once and ShowImage is left untouched.
        if (ShowSprites.Length == 0)
        {
            yield break;
        }
        while (true)
        {
            for (int i = 0; i < ShowSprites.Length; i++)
            {
                ShowImage.sprite = ShowSprites[i];
                for (int j = 0; j < 30; j++)
                {
                    color.a += 0.01f;
                    ShowImage.color = color;
                    yield return new WaitForSeconds(0.1f);
                }
                for (int j = 0; j < 30; j++)
                {
                    color.a -= 0.01f;
                    ShowImage.color = color;
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
    }

    /// <summary>
    /// 时间到天回调
    /// </summary>
    private void TimeManager_OnDayChange()
    {
        // With 3 sprites, successive calls show indices 0, 1 and 2, then wrap back to 0.
        if (_sprite_index >= ShowSprites.Length)
        {
            return;
        }
        ShowImage.sprite    = ShowSprites[_sprite_index];
        _sprite_index++;
        if (_sprite_index == ShowSprites.Length)
        {
            _sprite_index = 0;
        }
    }

    #endregion
}
