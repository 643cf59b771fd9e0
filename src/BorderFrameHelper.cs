/*
 * Sits beside a required BorderFrame and holds an orientation choice plus corner, edge and center
 * sprite references; GetPaver looks up that BorderFrame once and caches it.
 */
using UnityEngine;

[RequireComponent(typeof(BorderFrame))]
[ExecuteInEditMode]
public class BorderFrameHelper : MonoBehaviour
{
	public enum ORIENTATION
	{
		HORIZONTAL,
		VERTICAL,
		BOTH
	}

	public ORIENTATION orientation = ORIENTATION.BOTH;

	public SpriteRoot corner;
	public SpriteRoot edge;
	public SpriteRoot center;
	
	//runtime vars
	private BorderFrame _paver;
	
	#region internals
	private BorderFrame GetPaver()
	{
		if (_paver == null)
			_paver = transform.GetComponent<BorderFrame>();
		return _paver;
	}
	#endregion
	
	//
	// Template methods 
	//
	void Update()
	{
	}
}
