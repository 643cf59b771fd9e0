/*
 * Signature for loading an asset of a given type from a path.
 */
using UnityEngine;

public delegate Object LoadAssetDelegate(string path, System.Type type);
