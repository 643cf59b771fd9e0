/// <summary>
/// MoveAndRotate is 3, the bitwise union of Move (1) and Rotate (2).
/// </summary>
public enum ShadowCameraUpdateType
{
	None = 0,
	Move = 1,
	Rotate = 2,
	MoveAndRotate = 3
}
