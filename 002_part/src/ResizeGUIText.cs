/*
 * Scales a GUIText's font size and pixel offset by a width ratio so that text keeps its proportion
 * across resolutions. Awake stores the authored size and offset and scales them by screen width
 * over 1920. OnEnable, and Update when GUIManager.ResChanged is set, rescale from the stored
 * originals using GameManager.wRatio, so repeated scaling does not compound.
 */
using UnityEngine;

public class ResizeGUIText : MonoBehaviour {

	public int origSize;
	Vector2 origOffset;
	
	void Awake()
	{
		float width = Camera.main.pixelWidth;
		float height = Camera.main.pixelHeight;
		
		GUIText guiText = this.guiText;
	
		if (guiText == null)
		{
			// Removes only this component; the GUIText-less object stays.
			Destroy (this);
			return;
		}

		origSize = guiText.fontSize;
		origOffset = guiText.pixelOffset;

		// For example, a 960-pixel-wide camera gives 0.5, turning font size 40 into 20.
		float wRatio = width / 1920.0f;
		Vector2 newPixel = guiText.pixelOffset;
		newPixel.x *= wRatio;
		newPixel.y *= wRatio;
		
		guiText.pixelOffset = newPixel;

		guiText.fontSize = Mathf.RoundToInt(origSize * wRatio);
	}

	void OnEnable()
	{
		GUIText guiText = this.guiText;
		if (guiText == null)
			return;
		// Font size and offset always start from the authored values.
		Vector2 newPixel = origOffset;
		newPixel.x *= GameManager.wRatio;
		newPixel.y *= GameManager.wRatio;
		
		guiText.pixelOffset = newPixel;
		
		guiText.fontSize = Mathf.RoundToInt(origSize * GameManager.wRatio);
	}

	void Update () {

		if (GUIManager.ResChanged)
		{
			GUIText guiText = this.guiText;
			Vector2 newPixel = origOffset;
			newPixel.x *= GameManager.wRatio;
			newPixel.y *= GameManager.wRatio;
			
			guiText.pixelOffset = newPixel;
			
			guiText.fontSize = Mathf.RoundToInt(origSize * GameManager.wRatio);
		}
	}
}
