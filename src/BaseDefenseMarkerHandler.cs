/*
 * Labels a base-defense marker with the wave that rewards a given item, or with an all-waves text
 * for a currency item. For inventory items it scans the endless sub-waves in order, and it
 * destroys its own game object if none rewards the item.
 */
using Zenmetor.Localization;
using UnityEngine;

public class BaseDefenseMarkerHandler : MonoBehaviour
{
	public void Init(InventoryShopItem item)
	{
		string waveLabel = string.Empty;
		bool rewarded = false;
		int waveNumber = 0;
		foreach (EndlessManager.SubWaveInfo subWaveInfo in Singleton.EndlessManager.SubWaveInfos)
		{
			// The count rises before the reward check, so flags true, false, true with the reward
			// on the third sub-wave give wave 2.
			if (subWaveInfo.nextWave)
			{
				waveNumber++;
			}
			if (subWaveInfo.itemRewardId == item.id)
			{
				waveLabel = Strings.GetStringFormat("WAVE NUM", waveNumber);
				rewarded = true;
				break;
			}
		}
		if (!rewarded)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			SetText(waveLabel);
		}
	}

	public void Init(CurrencyShopItem item)
	{
		SetText(Strings.GetString("ALL WAVES"));
	}

	private void SetText(string text)
	{
		SpriteText label = base.transform.GetComponentInChildren<SpriteText>();
		if (label != null)
		{
			label.Text = text;
			TextScale textScale = label.GetComponent<TextScale>();
			if (textScale != null)
			{
				textScale.Scale();
			}
		}
	}
}
