using UnityEngine;

/// <summary>
/// Base for clickable buttons; subclasses override ButtonHit to run their action.
/// </summary>
public class ButtonAction : MonoBehaviour 
{
	virtual public void ButtonHit()
	{

	}
}
