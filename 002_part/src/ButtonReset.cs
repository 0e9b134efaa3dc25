using UnityEngine;

public class ButtonReset : ButtonAction 
{
	/// <summary>
	/// Forwards the press to the GameManager singleton.
	/// </summary>
	override public void ButtonHit()
	{
		GameManager.gameManager.ResetButton();
	}
}
