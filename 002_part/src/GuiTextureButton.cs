/*
 * Scales a GUITexture's pixel inset to the screen width and, once per frame, calls ButtonHit on
 * the sibling ButtonAction when the left mouse button is released over it.
 */
using UnityEngine;

public class GuiTextureButton : MonoBehaviour {

	/// <summary>
	/// Inset as authored, before any scaling; every rescale starts from it so factors never
	/// compound.
	/// </summary>
	Rect origPI;
	
	private GUITexture guiTexture;
	
	void Awake () {
		guiTexture = this.GetComponent<GUITexture>();
		GUIManager.AddGUITexture(guiTexture);
		
		float wCurrent = Camera.main.pixelWidth;
		float hCurrent = Camera.main.pixelHeight;
		// Layout is authored for 1920 pixels wide: at 1280 the ratio is about 0.667, so a
		// 300-pixel inset becomes 200.
		float wRat = wCurrent/1920.0f;
		
		Rect pi = guiTexture.pixelInset;
		origPI = guiTexture.pixelInset;
		pi.x *= wRat;
		pi.y *= wRat;
		pi.width *= wRat;
		pi.height *= wRat;
		guiTexture.pixelInset = pi;
	}

	void OnEnable () {
	
		Rect pi = new Rect(origPI);
		pi.x *= GameManager.wRatio;
		pi.y *= GameManager.wRatio;
		pi.width *= GameManager.wRatio;
		pi.height *= GameManager.wRatio;
		guiTexture.pixelInset = pi;
	}
	
	void Update () {
		if(GUIManager.ResChanged) {
			Rect pi = new Rect(origPI);
			pi.x *= GameManager.wRatio;
			pi.y *= GameManager.wRatio;
			pi.width *= GameManager.wRatio;
			pi.height *= GameManager.wRatio;
			guiTexture.pixelInset = pi;
		}
		
		Vector3 mousePos = Input.mousePosition;
		
		if(guiTexture.GetScreenRect().Contains(mousePos) && Input.GetMouseButtonUp(0)) {
			GetComponent<ButtonAction>().ButtonHit();
		}
	}
}
