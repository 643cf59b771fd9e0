/// <summary>
/// Signature that takes one string and returns a path string.
/// </summary>
public delegate string PathFromGUIDDelegate(string path);
