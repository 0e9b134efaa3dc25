using UnityEngine;

public class ButtonExit : ButtonAction 
{
	/// <summary>
	/// Forwards the press to the GameManager singleton.
	/// </summary>
	override public void ButtonHit()
	{
		GameManager.gameManager.ExitButton();
	}
}
