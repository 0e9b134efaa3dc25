/*
 * On Start, passes prefab, this object's pose and the persistent flag to TNManager.Create, then
 * destroys its own GameObject.
 */
using UnityEngine;

public class TNAutoCreate : MonoBehaviour
{
	public GameObject prefab;
	public bool persistent = false;

	void Start ()
	{
        TNManager.Create(prefab, transform.position, transform.rotation, persistent);
        Destroy(gameObject);
	}
}
