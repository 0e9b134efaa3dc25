/*
 * Registers a GUITexture with GUIManager and keeps its pixel inset scaled to the screen width: by
 * camera width over 1920 in Awake, and by GameManager.wRatio on enable and whenever
 * GUIManager.ResChanged is set.
 */
using UnityEngine;

public class ManagedGUITexture : MonoBehaviour {

	/// <summary>
	/// Unscaled inset, kept so each rescale multiplies the original rather than an already scaled
	/// value.
	/// </summary>
	Rect origPI;
	
	void Awake () {
		
		GUITexture guiTexture = GetComponent<GUITexture>();
		
		GUIManager.AddGUITexture(guiTexture);
		
		float wCurrent = Camera.main.pixelWidth;
		float hCurrent = Camera.main.pixelHeight;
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
	}
}
