// Stand-in for the engine's standard-assets mirror reflection script that Ground adds to wet ground.
// It keeps the layers to reflect; the reflection itself is rendering, which the stand-in does not do.
using UnityEngine;

public class Reflection : MonoBehaviour
{
	public LayerMask m_ReflectLayers = -1;
}
