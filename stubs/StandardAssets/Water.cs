// Stand-in for the engine's standard-assets Water script that sits on water surfaces. The code only
// looks it up to tell water from ground (splashes, explosions in water); it renders nothing here.
using UnityEngine;

public class Water : MonoBehaviour
{
}
