/*
 * Lends out a MonoBehaviour and takes a Release call when the caller is done with it.
 */
using UnityEngine;

namespace Zenmetor.PushNotifications.Routining
{
	public interface IMonoBehaviourProvider
	{
		MonoBehaviour monoBehaviour { get; }

		void Release();
	}
}
