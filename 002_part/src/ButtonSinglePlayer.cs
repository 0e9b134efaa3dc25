using UnityEngine;

public class ButtonSinglePlayer : ButtonAction 
{
	/// <summary>
	/// Forwards the press to the GameManager singleton.
	/// </summary>
	override public void ButtonHit()
	{
		GameManager.gameManager.SinglePlayerButton();
	}
}
