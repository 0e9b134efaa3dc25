// Stand-in for the TNet networking library's TNManager: with no server joined, Create instantiates
// the prefab locally, as the library does.
using UnityEngine;

public static class TNManager
{
	public static void Create(GameObject prefab, Vector3 position, Quaternion rotation, bool persistent)
	{
		Object.Instantiate(prefab, position, rotation);
	}
}
