// Stand-in for the Unity engine's ScriptableObject: a data asset class; Resources fills one from an XML .asset file.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
