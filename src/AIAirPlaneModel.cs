/*
 * Resolves named child transforms of an airplane model into propeller and gun-barrel lists, spins
 * the propellers every frame, and gives every child collider a RootResponder pointing at the root
 * object. The lists are filled only by ConstructCollider, so before that runs Update spins nothing
 * and ShotBarrel returns the root transform.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class AIAirPlaneModel : AIModel
{
	public List<string> PropellerNames;
	public List<string> ShotBarrelNames;
	
	public string LightSmokeName;
	public string HeavySmokeName;
	
	public float PropellerRotationSpeed = -1000f;
	
	/// <summary>
	/// Looked up by name on every access rather than cached.
	/// </summary>
	public Transform LightSmoke
    {
		get { return Utils.FindTransform(transform, LightSmokeName); }
	}
	
	public Transform HeavySmoke
    {
		get { return Utils.FindTransform(transform, HeavySmokeName); }
	}
	
	public int ShotBarrelCount 
    {
		get { return _shotBarrels == null ? 0 : _shotBarrels.Count; }
	}
	
	/// <summary>
	/// Any out-of-range index, including every index once the barrels are cleared, falls back to
	/// the airplane's own transform instead of throwing.
	/// </summary>
	public Transform ShotBarrel(int index)
    {
		if(_shotBarrels == null || index < 0 || index >= _shotBarrels.Count)
			return transform;
		
		return _shotBarrels[index];
	}
	
	List<Transform> _shotBarrels;
	List<Transform> _propellers;
	
	/// <summary>
	/// Names with no matching child are skipped, and the list is created only on the first match,
	/// so it stays null if nothing matches.
	/// </summary>
	void AddPropellers() 
    	{
		if(PropellerNames == null || PropellerNames.Count <= 0)
			return;
		
		foreach(string transformName in PropellerNames)
        	{
			Transform curProppeler = Utils.FindTransform(transform, transformName);
			if(curProppeler == null)
				continue;
			
			if(_propellers == null)
				_propellers = new List<Transform>();
			
			_propellers.Add(curProppeler);
		}
	}
	
	void AddShotBarrels() 
    	{
		if(ShotBarrelNames == null || ShotBarrelNames.Count <= 0)
			return ;
		
		foreach(string transformName in ShotBarrelNames)
        	{
			Transform curShotBarrel = Utils.FindTransform(transform, transformName);
			if(curShotBarrel == null)
				continue;
			
			if(_shotBarrels == null)
				_shotBarrels = new List<Transform>();
			
			_shotBarrels.Add(curShotBarrel);
		}
	}
	
	void Start () 
    	{
	}
	
	// Update is called once per frame
	void Update () 
    	{
		if(_propellers == null || _propellers.Count <= 0)
        		return;
		
		foreach (Transform propeller in _propellers)
        	{
			if(propeller == null)
				continue;
			
			// Post-multiplying turns each propeller about its own local up axis; at the default
			// -1000 degrees per second, a 0.02 s frame turns it by -20 degrees.
			propeller.localRotation *= Quaternion.AngleAxis(PropellerRotationSpeed * Time.deltaTime, Vector3.up);
		}
	}
	
	protected override void ConstructCollider()
    	{
		AddPropellers();
		AddShotBarrels();
		
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		RootResponder responder = null;
		
		foreach(var curCollider in colliders)
		{
			responder = curCollider.gameObject.AddComponent<RootResponder>();
			responder.RootObject = this.gameObject;
		}
	}
	
	private void DividingParts(Transform parent, Transform newParent)
	{
		// Counts down because reparenting a child removes it from parent's child list, which would
		// shift the indices ahead of it. Each child's descendants are moved first, so the whole
		// subtree ends up flat under newParent with a gravity-driven, non-kinematic Rigidbody on
		// every part.
		for (int i = parent.GetChildCount() - 1; i >= 0; i--)
		{
			DividingParts(parent.GetChild(i), newParent);
			
			Rigidbody partRigidbody  = parent.GetChild(i).gameObject.AddComponent<Rigidbody>();
			if(partRigidbody != null) 
			{
				partRigidbody.useGravity = true;
				partRigidbody.isKinematic = false;
			}
			
			parent.GetChild(i).parent = newParent;
		}
	}
	
	public override void ChangeModelToDestroyModel()
    	{
		base.ChangeModelToDestroyModel();
		
		// Old entries are cleared before the new search; barrels are not searched again, so
		// ShotBarrelCount reads 0 afterwards.
		if(_propellers != null)
			_propellers.Clear();
		if(_shotBarrels != null)
			_shotBarrels.Clear();
		
		AddPropellers();
	}
	
	private AIAnimationEndedDelegate _onEndDelegate;
}
