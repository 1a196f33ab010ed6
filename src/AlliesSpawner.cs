/*
 * Per-spawner owner, ally count and spawning progress from 0 to 1.
 */
using UnityEngine;

public class AlliesSpawner : MonoBehaviour
{
    public Animal parentAnimal;
	public float currentProgress = 0;
	public int spawnCount = 1;
}
