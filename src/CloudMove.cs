/*
 * Drifts a cloud sprite rightward across the UI camera's view and wraps it back to the left edge
 * at a random height and rotation.
 */
using UnityEngine;

public class CloudMove : MonoBehaviour
{
    public float Speed = 1.0f;

    /// <summary>
    /// Static, so clearing it pauses every cloud at once.
    /// </summary>
    public static bool MoveClouds = true;

    private SimpleSpriteAutoSized _sprite;

    private float _leftBoard;
    private float _rightBoard;
    private float _upBoard;
    private float _downBoard;

    private void Awake()
    {
        _sprite = transform.GetComponentInChildren<SimpleSpriteAutoSized>();

        Vector3 zeroPoint = Singleton.UI.UICamera.ScreenToWorldPoint(Vector3.zero);

        // Bounds are padded by half the sprite width: horizontally outward, so the wrap happens
        // fully off-screen, and vertically inward, so respawn heights stay on-screen.
        _leftBoard = zeroPoint.x - _sprite.width/2;
        _downBoard = zeroPoint.y + _sprite.width/2;

        Vector3 maxPoint = Singleton.UI.UICamera.ScreenToWorldPoint(new Vector3(Singleton.UI.UICamera.pixelWidth, Singleton.UI.UICamera.pixelHeight, 0));
        _rightBoard = maxPoint.x + _sprite.width/2;
        _upBoard = maxPoint.y - _sprite.width/2;
    }

	private void Update ()
	{
        if(MoveClouds)
        {
            if (transform.position.x > _rightBoard)
            {
                transform.position = new Vector3(_leftBoard, Random.Range(_downBoard, _upBoard), transform.position.z);
                // The rotation is in radians, from 0 up to a full turn.
                transform.RotateAround(Vector3.forward, Random.Range(0, Mathf.PI*2));
            }
            else
            {
                // Speed is in world units per second.
                transform.position = new Vector3(transform.position.x + Time.deltaTime*Speed, transform.position.y, transform.position.z);
            }
        }
	}
}
