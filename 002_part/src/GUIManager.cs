/*
 * Keeps a static set of GUI textures and tells callers whether the mouse is over any enabled one,
 * by testing the cursor against each texture's screen rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIManager
{
	private static List<GUITexture> guiTexturesToCheck = new List<GUITexture>();

	static public bool ResChanged = false;


	static public void AddGUITexture(GUITexture guiTexture)
	{
		// Null and duplicate entries are skipped, so each texture is tested only once.
		if(guiTexture == null || guiTexturesToCheck.Contains(guiTexture))
		{
			return;
		}

		guiTexturesToCheck.Add(guiTexture);
	}

	static public void RemoveGUITexture(GUITexture guiTexture)
	{
		if(guiTexture == null || !guiTexturesToCheck.Contains(guiTexture))
		{
			return;
		}
			
		guiTexturesToCheck.Remove(guiTexture);
	}


	static public bool IsCursorInGUI()
	{
		Vector3 cursorPosition = Input.mousePosition;

		foreach(GUITexture currentTexture in guiTexturesToCheck)
		{
			if(currentTexture.enabled)
			{
				// Both the screen rectangle and the mouse position are in screen pixels;
				// Rect.Contains uses only x and y.
				Rect rect = currentTexture.GetScreenRect();
				if(rect.Contains(cursorPosition))
				{
					return true;
				}
			}
		}
		return false;
	}
}
