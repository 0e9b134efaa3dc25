/*
 * Writes the string passed to AutoJoinError into the object's required TextMesh.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TNAutoJoinError : MonoBehaviour
{

	void AutoJoinError(string message)
	{
		TextMesh mesh = GetComponent<TextMesh>();
		mesh.text = message;
	}

}
