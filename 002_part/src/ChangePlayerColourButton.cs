/*
 * Applies this button's configured colour to the player archer when the button is hit.
 */
using UnityEngine;

public class ChangePlayerColourButton : ButtonAction 
{
	public Color buttonColour = Color.red;

	override public void ButtonHit()
	{
		Archery.playerArcher.SetColour(buttonColour);
	}
}
