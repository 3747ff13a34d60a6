/*
 * Bankruptcy screen. Show names the closed school and sets the stage state to Init. The back
 * button saves twice, first with false and then with true, hides the banner ad and returns home.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 游戏结束界面：学校倒闭后停止游戏，只能返回首界面
/// </summary>
public class OverControl : MonoBehaviour {
    public Text ContentText;

    public void Show() {
        gameObject.SetActive(true);
        ContentText.text = StageManager.Instance.SchoolInfo.Name + "已经倒闭了。";
        // 停止时间和事件
        StageManager.Instance.State = StageState.Init;
    }

    public void OnBackClick() {
        // 保存倒闭状态，读档时再次显示本界面
        StageManager.Instance.SaveData(false);
        StageManager.Instance.SaveData(true);
        AdsControl.Instance.HideBanner();
        GameControl.Instance.Home();
    }
}
