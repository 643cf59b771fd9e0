/*
 * Builds an AI character's visual rig at Awake: a copy of Model is the rendered mesh, a copy of
 * Skeleton carries the Animation, and the model's own bone hierarchy is swapped for the skeleton
 * copy so the animated bones drive the mesh. When DestroyedModel is set, its root bone hierarchy
 * first replaces the skeleton's own, ragdoll support is marked ready and then switched off.
 * Culling bounds come from BodyBoundingBoxSize, applied to the Animation and to every
 * SkinnedMeshRenderer under the rig. Collider building and switching are empty hooks for
 * subclasses, called from Awake and SwitchRagdoll.
 */
using UnityEngine;
using System;

public class AIModel : MonoBehaviour
{
    public delegate void AIAnimationEndedDelegate();

	public GameObject Model;
	public GameObject DestroyedModel;

	public GameObject Skeleton;
	
	/// <summary>
	/// Root bone name searched for in the model, skeleton and DestroyedModel hierarchies.
	/// </summary>
	private string SKELETON_ROOT_BONE = "Bip01";

	/// <summary>
	/// Bounds takes a size, so this default box has center (0, 0.8, 0) and extents (0.5, 1, 0.75).
	/// </summary>
	public Bounds BodyBoundingBoxSize = new Bounds(new Vector3(0, 0.8f, 0), new Vector3(1, 2, 1.5f));

	public float ScaleParameter = 1.0f;

	public float RagdollTime = 3.0f;

    /// <summary>
    /// Set only after Awake has grafted DestroyedModel's bones into the skeleton; Awake then calls
    /// SwitchRagdoll(false) for that case.
    /// </summary>
    private bool _ragdollInited = false;
    
    public bool IsRagdollInited
    {
        get { return _ragdollInited; } 
    }

	private GameObject _model = null;
	
	private GameObject _skeleton = null;
	
	private Animation _animation = null;	

	protected virtual void Awake()
	{
		if (Model != null)
		{
			_model = (GameObject)Instantiate(Model);
			_model.name += " - MODEL";

			Transform temp = _model.transform.Find("delete_me");

			if (temp)
				GameObject.Destroy(temp.gameObject);
		}

		if (Skeleton != null)
		{
			_skeleton = (GameObject)Instantiate(Skeleton);
			_skeleton.name = "SKELETON";
			
			_animation = _skeleton.GetComponent<Animation>();
            
			if (_animation != null)
			{
				// The skeleton animates even off screen until the first Update switches to
				// BasedOnUserBounds, which uses the localBounds set just below.
				_animation.cullingType = AnimationCullingType.AlwaysAnimate;
                
                // InverseTransformPoint treats the box center as a world point and converts it
                // into the skeleton's local space.
                Vector3 centerLocalPosition =
                    _animation.transform.InverseTransformPoint(BodyBoundingBoxSize.center);
                
                _animation.localBounds = new Bounds(centerLocalPosition, BodyBoundingBoxSize.extents);
			}
			
			// delete skeletons renderer
			SkinnedMeshRenderer temp = _skeleton.GetComponentInChildren<SkinnedMeshRenderer>();
			if (temp != null)
				DestroyImmediate(temp.gameObject);
			
			// find the model's own skeleton root
			Transform t1 = Utils.FindTransform(_model.transform, SKELETON_ROOT_BONE);

			// p is the parent of the model's own root bone; the skeleton copy is later placed
			// under it in that bone's place, and the bounding boxes are applied from it down.
			Transform p = t1.parent;

            _ragdollInited = false;

            if (DestroyedModel != null)
            {
                Transform t2 = Utils.FindTransform(DestroyedModel.transform, SKELETON_ROOT_BONE, true);

                GameObject go = (GameObject)Instantiate(t2.gameObject);
                go.name = SKELETON_ROOT_BONE;

                Transform t = Utils.FindTransform(_skeleton.transform, SKELETON_ROOT_BONE, true);
                Transform h = t.parent;

                // DetachChildren unparents every child of h, not only the old root bone, before
                // that bone is destroyed and the DestroyedModel copy is attached under h.
                t.parent.DetachChildren();
                DestroyImmediate(t.gameObject);

                go.transform.parent = h;

                _ragdollInited = true;
            }

            // replaces bones
            Utils.ReplaceBonesByRootBones(_model, _skeleton);
			
			// Unparenting takes the old root bone out of the hierarchy at once, because Destroy
			// only takes effect at the end of the frame.
			t1.parent = null;

		    GameObject.Destroy(t1.gameObject);
			
			_skeleton.transform.parent = p;
            
			// delete animations from render skeleton
			DestroyImmediate(_model.animation);
			
            // mixing compute bounds parameter
            ApplyCustomBoundingBox(p, BodyBoundingBoxSize);
		}

		// set scale
		if (_model != null)
		{
			_model.transform.parent = transform;
			_model.transform.localPosition = Vector3.zero;
			// Scaling is uniform, e.g. ScaleParameter 1.2 gives local scale (1.2, 1.2, 1.2).
			_model.transform.localScale = Vector3.one * ScaleParameter;
		}
        // The collider is built before SwitchRagdoll(false), which then turns it on through
        // SwitchCollider(true).
        ConstructCollider();

	    if (_ragdollInited)
        {
            SwitchRagdoll(false);
        }
        
        // Starts at this object's root, so the model parented above is covered too.
        UseProbesApply(transform);
	}

    protected virtual void Update()
    {
        // Checked every frame, but the culling type changes only once, on the first Update after
        // Awake.
        if (_skeleton != null && _animation != null && _animation.cullingType != AnimationCullingType.BasedOnUserBounds)
        {           
            _animation.cullingType = AnimationCullingType.BasedOnUserBounds;
        }
    }
    
    public virtual void DetachSomePieces(HitDescriptor hitDescriptor)
    {
        
    }

	/// <summary>
	/// Ragdoll and collider are kept opposite: enabling the ragdoll turns the collider off,
	/// disabling it turns the collider back on.
	/// </summary>
	public virtual void SwitchRagdoll(bool enabled)
	{
		if (enabled)
		{
			Utils.RagdollEnable(transform, true, new Type[] {typeof(ArmorBehaviour)});

			SwitchCollider(false);
		}
		else
		{
			Utils.RagdollEnable(transform, false, new Type[] {typeof(ArmorBehaviour)});

			SwitchCollider(true);
		}
	}
    
    private void ApplyCustomBoundingBox(Transform rootTransform, Bounds boundingBox)
    {
        SkinnedMeshRenderer meshRenderer = rootTransform.GetComponent<SkinnedMeshRenderer>();

        if (meshRenderer != null)
        {
            Vector3 centerLocalPosition = rootTransform.InverseTransformPoint(boundingBox.center);

            // Y and Z extents are swapped, so extents (0.5, 1, 0.75) become (0.5, 0.75, 1); the
            // center is converted into each renderer's own local space.
            meshRenderer.localBounds = new Bounds(
                    centerLocalPosition,
                    new Vector3(boundingBox.extents.x, boundingBox.extents.z, boundingBox.extents.y)
            );

            // Each renderer samples light probes at its own transform.
            meshRenderer.lightProbeAnchor = rootTransform;
        }
        
        // Recurses into every descendant of the starting transform.
        for (int i = 0; i < rootTransform.childCount; i++)
        {
            ApplyCustomBoundingBox(rootTransform.GetChild(i), boundingBox);
        }
    }
    
    private void UseProbesApply(Transform oneOfTransform)
    {
        Renderer renderer = oneOfTransform.gameObject.GetComponent<Renderer>();
        if (renderer != null)
            renderer.useLightProbes = true;
        
        for (int i = 0; i < oneOfTransform.childCount; i++)
        {
            UseProbesApply(oneOfTransform.GetChild(i));
        }
    }

    protected virtual void ConstructCollider()
    {

    }

    protected virtual void SwitchCollider(bool enable)
    {

    }
	
	public virtual Vector3 GetAimingBoneLocation()
	{
		return transform.position;
	}
	
#region INTERACT WITH _model
	
	public bool IsModelValid()
	{
		return _model != null;
	}
	
	public void DestroyModel()
	{
		if (_model)
			Destroy(_model);
	}
	
	public void ResetModelRotation()
	{
		_model.transform.localRotation = Quaternion.identity;
	}
	
	/// <summary>
	/// Sets the layer on the model and, through the recursive overload, on every descendant.
	/// </summary>
	public void ApplyLayer(int layer)
	{
        if (_model)
            ApplyLayer(_model.transform, layer);
    }

    private void ApplyLayer(Transform gameObjectTransform, int gameObjectLayer)
    {
        gameObjectTransform.gameObject.layer = gameObjectLayer;

        for (int i = 0; i < gameObjectTransform.childCount; i++)
        {
            ApplyLayer(gameObjectTransform.GetChild(i), gameObjectLayer);
        }
    }

    public virtual void ChangeModelToDestroyModel()
    {
		// Destroy is deferred to the end of the frame, so self still holds the old model's
		// position and rotation when the replacement copies them.
		Transform self = _model.transform;

        DestroyModel();
        if (DestroyedModel != null)
        {
			_model = (GameObject)Instantiate(DestroyedModel, transform.position, transform.rotation);
			_model.transform.position = self.position;
			_model.transform.rotation = self.rotation;
            _model.transform.parent = transform;
        }
    }
	
#endregion
}
