/*
 * Drives the start screen: Awake hides the save list and the more button, Update reveals the
 * button once InfoControl has a non-empty OtherUrl, and the click handlers open the saves, quit,
 * or open that URL.
 */
using UnityEngine;
using UnityEngine.UI;

public class StartManager : MonoBehaviour {
    public static StartManager Instance;

    public GameObject MoreButton;

	public SaveControl SaveControl;
    
    void Awake(){
        Instance = this;

        MoreButton.SetActive(false);
		SaveControl.Hide();
    }
    void Update(){
        if(InfoControl.Instance.OtherUrl != string.Empty && !MoreButton.activeSelf){
            MoreButton.SetActive(true);
        }
    }
    
    //ゲーム開始
    public void OnStartClick(){
        SaveControl.Show(null);
    }
    //ゲーム終了
    public void OnExitClick(){
        Application.Quit();
    }
    //めぼし
    public void OnMoreClick(){
        Application.OpenURL(InfoControl.Instance.OtherUrl);
    }
}
