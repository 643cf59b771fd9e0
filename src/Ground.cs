/*
 * Sets up the level's ground object. At start it wraps the first child collider in a
 * SimpleRoadGround used for point projection and puts the object on the Ground layer. For one
 * wet-ground shader it either adds a reflection component or swaps in the dry shader.
 * GenerateGeometry is called separately with a lightmap preset and builds a square 20 by 20 vertex
 * grid centred on the bounding box of all Decoration objects, spanning twice the level's larger
 * side, with random heights away from the level area. Optimize acts only after GenerateGeometry
 * has run.
 */
using System;
using UnityEngine;

public class Ground : MonoBehaviour
{
	private const float GENERATED_GROUND_GRID_SIZE = 8f;
	/// <summary>
	/// Fraction of uv1 space at each edge that holds the margin outside the level bounds, so the
	/// level area itself maps to 0.02..0.98.
	/// </summary>
	private const float UV_EMPTY_EDGE_SIZE = 0.02f;
	/// <summary>
	/// Vertices per side of the generated grid, giving 400 vertices and 19 by 19 quads;
	/// HeightOffset also divides the outer field size by it to get one margin step.
	/// </summary>
	private const int GRID_RESOLUTION = 20;
	
	/// <summary>
	/// Assigned in Start, so GroundProjection needs Start to have run first.
	/// </summary>
	private IGround _groundImpl;
	/// <summary>
	/// Set by GenerateGeometry; Optimize does nothing until it is true.
	/// </summary>
	private bool generatedGeometry = false;
	
	private void Start()
	{
		// Takes the first collider on this object or its children; if none is found, the
		// projection object still exists but returns the origin.
		Collider collider = transform.GetComponentInChildren<Collider>();
		_groundImpl = new SimpleRoadGround(collider);
		
		gameObject.layer = LayerMask.NameToLayer("Ground");
		
		// Runs only while playing, and only when the shared material uses exactly this shader
		// name; a MeshRenderer must be present here.
		if( Application.isPlaying && GetComponent<MeshRenderer>().sharedMaterial.shader.name.CompareTo("Syleren/Unlit_LM_LayerShader_Fog_Wet") == 0 )
		{
			if( SylerenQualityRenderSettings.WetGround )
			{
				Reflection reflection = gameObject.AddComponent<Reflection>();
				// Sets one bit per named layer so the reflection renders only those three
				// decoration layers.
				reflection.m_ReflectLayers = ( 1 << LayerMask.NameToLayer("big_decoration_water_reflection")) |
											 ( 1 << LayerMask.NameToLayer("medium_decoration_water_reflection")) |
											 ( 1 << LayerMask.NameToLayer("small_decoration_water_reflection"));
			}
			else
			{
				// Going through material rather than sharedMaterial gives this renderer its own
				// material instance, so the swap does not change other objects sharing the
				// material.
				GetComponent<MeshRenderer>().material.shader = Shader.Find("Syleren/Unlit_LM_LayerShader_Fog");
			}
		}
	}
	
	public Vector3 GroundProjection(Vector3 WorldPoint)
	{
		return _groundImpl.GetGroundProjection(WorldPoint);
	}
	
	public virtual void OnHit(HitDescriptor hitDescr)
	{
		EffectsRoot.SpawnHitEffect("Ground", hitDescr);
	}
	
	/// <summary>
	/// Maps a point's x and z separately: the inside field spans 0.02 to 0.98, and the margin on
	/// each side is squeezed into the remaining 0.02. For example, a point in the middle of the
	/// inside field gets 0.5, and a point on the outer corner gets 0.
	/// </summary>
	private Vector2 PackUV(Vector3 cornerOutside, Vector3 cornerInside, Vector3 point, Vector3 outsideFieldSize, Vector3 insideFieldSize)
	{
		Vector2 uv = Vector2.zero;
		
		// first compute x
		if( point.x < cornerInside.x )
		{
			// outside region
			uv.x = Mathf.Lerp(0f, UV_EMPTY_EDGE_SIZE, (point.x-cornerOutside.x)/(cornerInside.x-cornerOutside.x));
		}
		else if( point.x > (cornerInside.x + insideFieldSize.x) )
		{
			// outside region
			uv.x = Mathf.Lerp(1f-UV_EMPTY_EDGE_SIZE, 1f, (point.x-(cornerInside.x+insideFieldSize.x))/(cornerOutside.x+outsideFieldSize.x-(cornerInside.x+insideFieldSize.x)));
		}
		else
		{
			// inside region
			uv.x = Mathf.Lerp(UV_EMPTY_EDGE_SIZE, 1f-UV_EMPTY_EDGE_SIZE, (point.x-cornerInside.x)/insideFieldSize.x);
		}
		
		// then compute z
		if( point.z < cornerInside.z )
		{
			// outside region
			uv.y = Mathf.Lerp(0f, UV_EMPTY_EDGE_SIZE, (point.z-cornerOutside.z)/(cornerInside.z-cornerOutside.z));
		}
		else if( point.z > (cornerInside.z + insideFieldSize.z) )
		{
			// outside region
			uv.y = Mathf.Lerp(1f-UV_EMPTY_EDGE_SIZE, 1f, (point.z-(cornerInside.z+insideFieldSize.z))/(cornerOutside.z+outsideFieldSize.z-(cornerInside.z+insideFieldSize.z)));
		}
		else
		{
			// inside region
			uv.y = Mathf.Lerp(UV_EMPTY_EDGE_SIZE, 1f-UV_EMPTY_EDGE_SIZE, (point.z-cornerInside.z)/insideFieldSize.z);
		}
		
		return uv;
	}
	
	/// <summary>
	/// Gives points more than one grid step (outside size / 20) beyond the inside field on x or z a
	/// random height in [0, maxHeight], and zero otherwise, so the level and its edge stay flat.
	/// When both axes are outside, the z test draws a fresh value that replaces the x one.
	/// </summary>
	private Vector3 HeightOffset(float maxHeight, Vector3 cornerOutside, Vector3 cornerInside, Vector3 point, Vector3 outsideFieldSize, Vector3 insideFieldSize)
	{
		// compute the size of the offset size
		Vector3 offsetSize = outsideFieldSize / GRID_RESOLUTION;
		
		// default height
		Vector3 offset = Vector3.zero;
		
		// first compute x
		if( point.x < cornerInside.x-offsetSize.x || point.x > (cornerInside.x + insideFieldSize.x+offsetSize.x) )
		{
			// outside region
			offset.y = UnityEngine.Random.value * maxHeight;
		}
		else
		{
			// inside region
		}
		
		// then compute z
		if( point.z < cornerInside.z-offsetSize.z || point.z > (cornerInside.z + insideFieldSize.z+offsetSize.z) )
		{
			// outside region
			offset.y = UnityEngine.Random.value * maxHeight;
		}
		else
		{
			// inside region
		}
		
		return offset;
	}
	
	public void GenerateGeometry(LightmapPreset lightmapPreset)
	{
		// set ground position
		transform.position = Vector3.zero;
		
		// add mesh filter and renderer components
		gameObject.AddComponent<MeshFilter>();
		gameObject.AddComponent("MeshRenderer");
		
		// Retrieve a reference to the mesh
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		
		// Clearing first lets the new vertex array be assigned without the old triangle indices
		// being checked against it.
		mesh.Clear();
		
		// GET THE LEVEL BOUNDING BOX
		Bounds levelBounds = LevelBuilderUtility.CalculateDecorationsBoundingBox(FindSceneObjectsOfType(typeof(Decoration)) as Decoration[]);
		
		// Move the ground to the same XZ position of the bounding box center
		transform.position = new Vector3(levelBounds.center.x,0f,levelBounds.center.z);
		
		// NOW SUBDIVIDE THE LEVEL BOUNDING BOX AND GENERATE ARRAYS FOR MESH DATA
		int gridMaxX		= GRID_RESOLUTION;
		int gridMaxZ 		= GRID_RESOLUTION;
		
		Vector3 levelCenter	= levelBounds.center;
		Vector3 levelBoundsExtents = levelBounds.extents;
		// One entry per grid vertex, indexed gridZ * gridMaxZ + gridX.
		Vector3[] 	vertices 				= new Vector3[gridMaxX * gridMaxZ];
		Vector2[] 	uv 						= new Vector2[gridMaxX * gridMaxZ];
		Vector2[] 	uv1 					= new Vector2[gridMaxX * gridMaxZ];
		Vector3[] 	normals 				= new Vector3[gridMaxX * gridMaxZ];
		Vector4[] 	tangents 				= new Vector4[gridMaxX * gridMaxZ];
		
		// NOW COMPUTE THE TRIANGLES
		int [] triangles 	= new int [(gridMaxX*gridMaxZ)*6];
		
		// ASSIGN THE SUBDIVISION INDEX
		int tris = 0;
		
		// create geometry
		Vector3 fieldSize = levelBoundsExtents*2f;
		// Makes the field square, with both sides equal to the larger level size; the second line
		// sees the already raised x. Example: a 100 by 60 level gives 100 by 100.
		fieldSize.x = Mathf.Max(fieldSize.x, fieldSize.z);
		fieldSize.z = Mathf.Max(fieldSize.x, fieldSize.z);
		// The outer corner sits one full field size below the centre, so in the example the grid
		// runs from centre - 100 to centre + 100 on x and z.
		Vector3 groundCornerOutside = levelCenter - (fieldSize);
		// The inner corner is the bounds minimum; insideFieldSize holds the extents, so calls pass
		// insideFieldSize*2 to get the full level size.
		Vector3 groundCornerInside = levelCenter - levelBoundsExtents;
		Vector3 insideFieldSize = levelBoundsExtents;
		
		
		for(int gridZ=0;gridZ < gridMaxX; ++gridZ)
		{
			for(int gridX=0;gridX < gridMaxZ; ++gridX)
			{
				// Spreads vertices evenly over 2 * fieldSize: gridX / 19 runs from 0 to 1, so in
				// the example the spacing is 200 / 19, about 10.5 units.
				Vector3 actualPos = new Vector3(
				                                groundCornerOutside.x + ( ( ( 1 * gridX ) / ( ( gridMaxZ - 1 ) * 1f ) ) * fieldSize.x * 2f ),
				                                0,
				                                groundCornerOutside.z + ( ( ( 1 * gridZ ) / ( ( gridMaxX - 1 ) * 1f ) ) * fieldSize.z * 2f )
				                                );
				
				// NOW GET THE HEIGHT OFFSET ACCORDING TO THE POINT
				actualPos += HeightOffset(lightmapPreset.groundMaxHeightOffset, groundCornerOutside, groundCornerInside, actualPos, fieldSize*2f, insideFieldSize*2f);
				
				// Stored relative to the ground position set above, which is the level centre on x
				// and z.
				vertices [gridZ * gridMaxZ + gridX] = actualPos - transform.position;
				
				// uv coordinates
				Vector2 uvCoords = new Vector2(
				                               1f-( ( 1 * gridX ) / ( ( gridMaxZ - 1 ) * 1f ) ),
				                               1f-( ( 1 * gridZ ) / ( ( gridMaxX - 1 ) * 1f ) ) );
				
				// store the computed uv
				uv [gridZ * gridMaxZ + gridX] = uvCoords;
				
				// uv1 comes from the world-space position; the height offset only changes y, so it
				// does not affect this result.
				Vector2 uvCoords1 = PackUV(groundCornerOutside, groundCornerInside, actualPos, fieldSize*2f, insideFieldSize*2f);
				// second input for texture mapping
				uv1[gridZ * gridMaxZ + gridX] = uvCoords1;
				
				// normal vector
				normals [gridZ * gridMaxZ + gridX] = Vector3.up;
				
				tangents [gridZ * gridMaxZ + gridX] = new Vector4(1,0,0,1);
				
				// add subdivided plane limits
				if (gridZ < gridMaxX - 1 && gridX < gridMaxZ - 1)
				{
					// Each cell with a neighbour to the right and above gets two triangles sharing
					// the diagonal from vertex i+1 to i+gridMaxZ. The last row and column only
					// supply corners, so 361 cells write 2166 indices.
					triangles [tris] = (gridZ * gridMaxZ) + gridX + 1;
					triangles [tris + 1] = (gridZ * gridMaxZ) + gridX;
					triangles [tris + 2] = ((gridZ + 1) * gridMaxZ) + gridX;
					
					triangles [tris + 3] = ((gridZ + 1) * gridMaxZ) + gridX;
					triangles [tris + 4] = ((gridZ + 1) * gridMaxZ) + gridX + 1;
					triangles [tris + 5] = (gridZ * gridMaxZ) + gridX + 1;
					
					tris+=6;
				}
			}
		}
		
		mesh.vertices	= vertices;
		mesh.uv			= uv;
		mesh.uv1		= uv1;
		mesh.uv2		= uv1; // will be reused to extend damage decals over the lightmap
		mesh.normals	= normals;
		mesh.tangents	= tangents;
		mesh.triangles 	= triangles;
		
		// Replaces the upward normals set in the loop with normals computed from the triangles,
		// which follow the random height offsets.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		
		// Optimize mesh
		mesh.Optimize();
		generatedGeometry = true;
	}
	
	/// <summary>
	/// Swaps in LevelBuilderUtility.OptimizeMesh's result, but only for a mesh built by
	/// GenerateGeometry.
	/// </summary>
	public void Optimize()
	{
		if( generatedGeometry )
		{
			// Optimize mesh
			GetComponent<MeshFilter>().mesh = LevelBuilderUtility.OptimizeMesh(GetComponent<MeshFilter>().mesh);
		}
    }
}
