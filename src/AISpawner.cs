/*
 * Empty abstract base through which the stage launchers find a spawner with GetComponent and
 * enable it.
 */
using UnityEngine;

public abstract class AISpawner : MonoBehaviour
{
}
