/*
 * Each frame, gathers the positions of Finish-tagged objects that castPoint can see directly, by
 * casting a ray toward each one.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class TestHS : MonoBehaviour
{
	public Transform castPoint;

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		UnityScript.Lang.Array array = new UnityScript.Lang.Array();
		GameObject[] array2 = GameObject.FindGameObjectsWithTag("Finish");
		int i = 0;
		GameObject[] array3 = array2;
		for (int length = array3.Length; i < length; i++)
		{
			Vector3 vector = array2[i].transform.position - ((Component)castPoint).transform.position;
			float num = vector.magnitude;
			// Dividing by the distance gives a unit direction, and the distance itself caps the
			// ray length.
			vector /= num;
			RaycastHit hitInfo = default(RaycastHit);
			// A target counts only if the first collider hit is that target itself.
			if (Physics.Raycast(((Component)castPoint).transform.position, vector, out hitInfo, num) && (UnityEngine.Object)((Component)hitInfo.transform).gameObject == (UnityEngine.Object)array2[i])
			{
				array.Push((object)array2[i].transform.position);
			}
		}
	}

	public virtual void Main()
	{
	}
}
