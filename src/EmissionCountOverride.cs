using UnityEngine;

/// <summary>
/// EmissionCountOverride задает кол-во партиклов при единоразовом испускании
/// </summary>
public class EmissionCountOverride : MonoBehaviour
{
	/// <summary>
	/// Particles emitted per hit burst instead of the default of one.
	/// </summary>
	public int EmitCount;
	
	void Start()
	{
	   
	}
	
	void Update()
	{

	}
}
