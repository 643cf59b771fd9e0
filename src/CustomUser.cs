using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// A player profile built from what a leaderboard or the sign-in service reports: name, id,
/// photo (none when not loaded), friendship and online state.
/// </summary>
public class CustomUser : IUserProfile
{
	private string _userName;
	private string _id;
	private Texture2D _image;
	private bool _isFriend;
	private UserState _state;

	public CustomUser(string userName, string id, Texture2D image, bool isFriend, UserState state)
	{
		_userName = userName;
		_id = id;
		_image = image;
		_isFriend = isFriend;
		_state = state;
	}

	public string userName { get { return _userName; } }

	public string id { get { return _id; } }

	public Texture2D image { get { return _image; } }

	public bool isFriend { get { return _isFriend; } }

	public UserState state { get { return _state; } }
}
