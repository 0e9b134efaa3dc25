/*
 * Draws the player-name text field scaled by GameManager.wRatio, caps the name at 30 characters
 * and passes any change to the player archer.
 */
using UnityEngine;

public class NameTextBox : MonoBehaviour {
	public Rect rect;
	private GUIStyle guiStyle;
	
	private void OnGUI(){
		// A zero ratio is replaced by the smallest positive float so the GUI scale is never
		// exactly zero.
		if(GameManager.wRatio == 0f) {
			GameManager.wRatio = float.Epsilon;
		}
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one * GameManager.wRatio);
		
		if(guiStyle == null){
			guiStyle = new GUIStyle(GUI.skin.GetStyle("TextField"));
			guiStyle.fontSize = 60;
		}
		
		string oldName = GameManager.archerName;
		Color oldColor = GUI.contentColor;
		GUI.contentColor = Color.yellow;
		
		GameManager.archerName = GUI.TextField(rect, GameManager.archerName, guiStyle);
		if(GameManager.archerName.Length > 30)
			GameManager.archerName = GameManager.archerName.Substring(0, 30);
			
		GUI.contentColor = oldColor;
		
		if(oldName != GameManager.archerName){
			Archery.playerArcher.SetName(GameManager.archerName);
		}
		
		GUI.matrix = Matrix4x4.identity;
	}
}
