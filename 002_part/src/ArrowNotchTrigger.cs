/*
 * Sets the parent archer's arrowInNotchZone to true on any trigger entry and false on any exit.
 */
using UnityEngine;

public class ArrowNotchTrigger : MonoBehaviour 
{
	public Archer parentArcher;

	void OnTriggerEnter() 
	{
		parentArcher.arrowInNotchZone = true;
	}

	void OnTriggerExit() 
	{
		parentArcher.arrowInNotchZone = false;
	}
}
