/*
 * Holds the menu's label groups and reset button behind a static handle, refreshed by each Awake
 * and OnEnable, so other code can set every label in a group, show or hide the menu, and toggle
 * the reset button without a reference.
 */
using UnityEngine;

public class MenuButtons : MonoBehaviour {

	public GUIText[] spText;
	public GUIText[] mpText;
	public GUIText[] exitText;
	
	public GameObject resetButton;
	
	public static MenuButtons menuButtons;
	
	void Awake () {
		menuButtons = this;
	}
	
	void OnEnable () {
		menuButtons = this;
	}
	
	public static void SetSPText (string spText) {
		for(int i = 0; i < menuButtons.spText.Length; i++) {
			menuButtons.spText[i].text = spText;
		}
	}
	
	public static void SetMPText (string mpText) {
		for(int i = 0; i < menuButtons.mpText.Length; i++) {
			menuButtons.mpText[i].text = mpText;
		}
	}
	
	public static void SetExitText (string exitText) {
		for(int i = 0; i < menuButtons.exitText.Length; i++) {
			menuButtons.exitText[i].text = exitText;
		}
	}
	
	/// <summary>
	/// Activation changes only when the requested state differs from the current one.
	/// </summary>
	public static void Show (bool show) {
		if(menuButtons.gameObject.activeInHierarchy && !show) {
			menuButtons.gameObject.SetActive(false);
		}
		else if(!menuButtons.gameObject.activeInHierarchy && show) {
			menuButtons.gameObject.SetActive(true);
		}
	}
	
	public static void ShowResetButton (bool show) {
		menuButtons.resetButton.SetActive(show);
	}
}
