using UnityEngine;

public class ButtonMultiplayer : ButtonAction 
{
	/// <summary>
	/// Forwards the press to the GameManager singleton.
	/// </summary>
	override public void ButtonHit()
	{
		GameManager.gameManager.MultiplayerButton();
	}
}
