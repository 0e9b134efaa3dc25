using UnityEngine;

/// <summary>
/// The two archers of the scene; each Archer registers itself when it wakes.
/// </summary>
public static class Archery
{
	public static Archer playerArcher;
	public static Archer enemyArcher;
}
