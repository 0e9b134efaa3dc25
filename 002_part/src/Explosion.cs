/*
 * Stops the particle emission emissionTime seconds after Start and destroys the whole object after
 * destroyTime seconds. A shorter destroyTime removes the object before emission stops.
 */
using UnityEngine;
using System.Collections;

public class Explosion : MonoBehaviour 
{
	public ParticleSystem particleSystem;	
	public float emissionTime = 5;
	public float destroyTime = 10;

	void Start () 
	{
		StartCoroutine(StopEmission(emissionTime));
		StartCoroutine(DestroyObject(destroyTime));
	}

	IEnumerator StopEmission(float timeToStop)
	{
		yield return new WaitForSeconds(timeToStop);
		particleSystem.enableEmission = false;
	}

	IEnumerator DestroyObject(float timeToStop)
	{
		yield return new WaitForSeconds(timeToStop);
		Destroy(gameObject);
	}
}
