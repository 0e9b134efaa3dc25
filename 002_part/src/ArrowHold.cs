/*
 * Each frame aims this transform at the direction helper while the archer has an arrow notched,
 * and otherwise along the right hand's negative right axis.
 */
using UnityEngine;

public class ArrowHold : MonoBehaviour 
{	
	public Transform rightHand;
	public Transform arrowDirectionHelper;
	
	public Archer parentArcher;

	void Update () 
	{
		if(parentArcher.arrowNotched)
		{
			transform.LookAt(arrowDirectionHelper.position);
		}
		else
		{
			transform.LookAt(transform.position + -rightHand.right * 10);
		}
	}
}
