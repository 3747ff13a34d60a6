/*
 * Holds the school-name input for a new game. Start clears it, confirm passes the typed name to
 * GameControl.Join, and back returns through GameControl.Home.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新建学校界面：输入校名后开始新游戏
/// </summary>
public class CreateManager : MonoBehaviour {
    public InputField NameInput;

    // 每次打开界面时由GameControl.Create调用，清空上次输入
    public void Start(){
        NameInput.text = string.Empty;
    }

    //确定
    public void OnConfirmClick(){
        GameControl.Instance.Join(NameInput.text);
    }

    //返回首界面
    public void OnBackClick(){
        GameControl.Instance.Home();
    }
}
