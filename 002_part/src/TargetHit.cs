/*
 * Reports one target hit to GameManager on the first collision, and applies the hit material on
 * every collision.
 */
using UnityEngine;

public class TargetHit : MonoBehaviour {

	public Material hitMaterial;
	
	private bool hasHit;
	
	void OnCollisionEnter()
	{
		if (!hasHit)
		{
			GameManager.gameManager.TargetHit();
		}
		
		hasHit = true;
		
		renderer.sharedMaterial = hitMaterial;
	}
}
