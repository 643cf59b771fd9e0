/*
 * Swaps shaders and properties on shared materials for this object's lifetime. At Start, each src
 * material keeps a copy of its original, then takes the shader and properties of the matching dst
 * material. OnDestroy copies the originals back.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZombieModifier : MonoBehaviour
{
	public Material[] src;
	public Material[] dst;
	
	private List< Shader > defaultShaders;
	private List< Material > defaultMaterials;

	void Start ()
	{
		defaultMaterials = new List<Material>();
		defaultShaders = new List< Shader >();
		
		// Loops over dst, so src needs at least as many entries; src[i] itself is edited, so every
		// renderer using that material changes.
		for( int i = 0; i < dst.Length; ++i )
		{
			Material mat = new Material( src[ i ] );
			defaultMaterials.Add( mat );
			defaultShaders.Add( src[ i ].shader );
			
			src[ i ].shader = dst[ i ].shader;
			src[ i ].CopyPropertiesFromMaterial(dst[i]);
		}
	}
	
	void OnDestroy()
	{
		// If Start never ran, there is nothing to restore.
		if( defaultShaders == null )
			return;
		
		for( int i = 0; i < defaultShaders.Count; ++i )
		{
			if( defaultShaders[i] != null )
				src[ i ].shader = defaultShaders[i];
			if( defaultMaterials[i] != null )
				src[ i ].CopyPropertiesFromMaterial(defaultMaterials[i]);
		}
	}
}
