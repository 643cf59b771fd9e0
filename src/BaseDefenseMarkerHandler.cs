using Zenmetor.Localization;
using UnityEngine;

/// <summary>
/// Labels an item with the defense wave that rewards it, or removes the marker when no wave does.
/// </summary>
public class BaseDefenseMarkerHandler : MonoBehaviour
{
	public void Init(InventoryShopItem item)
	{
		string text = string.Empty;
		bool flag = false;
		int num = 0;
		foreach (EndlessManager.SubWaveInfo subWaveInfo in Singleton.EndlessManager.SubWaveInfos)
		{
			if (subWaveInfo.nextWave)
			{
				// Wave numbers count only sub-waves flagged nextWave, so the first matching
				// sub-wave before any flag gives wave 0.
				num++;
			}
			if (subWaveInfo.itemRewardId == item.id)
			{
				text = Strings.GetStringFormat("WAVE NUM", num);
				flag = true;
				// Only the first sub-wave that rewards the item is shown.
				break;
			}
		}
		if (!flag)
		{
			Object.Destroy(base.gameObject);
		}
		else
		{
			SetText(text);
		}
	}

	public void Init(CurrencyShopItem item)
	{
		// Currency items are labelled for all waves without searching sub-waves.
		SetText(Strings.GetString("ALL WAVES"));
	}

	private void SetText(string text)
	{
		SpriteText componentInChildren = base.transform.GetComponentInChildren<SpriteText>();
		if (componentInChildren != null)
		{
			componentInChildren.Text = text;
			TextScale component = componentInChildren.GetComponent<TextScale>();
			if (component != null)
			{
				component.Scale();
			}
		}
	}
}
