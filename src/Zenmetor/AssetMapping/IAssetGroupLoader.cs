/*
 * Loads and returns an asset group through a single parameterless call.
 */
using UnityEngine;

namespace Zenmetor.AssetMapping
{
	public interface IAssetGroupLoader
	{
		AssetGroup Load();
	}
}
