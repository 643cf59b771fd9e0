/*
 * Builds a list of star rewards from an XML config the first time ListOfStarRewards is read. It
 * then sets each entry's NextRewardStars to the smallest star count above its own, so the next
 * threshold can be read directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class StarsRewardData : MonoBehaviour
{
    private const string STARS_REWARDS_DATA = "Assets/Configs/XML/stars_rewards.xml";

    public class StarsRewardInfo
    {
        public int Stars;
        public int RewardNumber;
        public int NextRewardStars;
        public string Reward = string.Empty;
    }

    private List<StarsRewardInfo> _listOfRewards = null;
    public List<StarsRewardInfo> ListOfStarRewards
    {
        get 
        {
            // Init runs only while the list is null, so later reads return the same instance.
            if (_listOfRewards == null)
                Init();
            return _listOfRewards; 
        }
    }

    void Init()
    {
        XmlDocument doc = Utils.LoadXMLConfig(STARS_REWARDS_DATA);
        XmlNodeList list = doc.SelectNodes("rewards/reward");
        _listOfRewards = new List<StarsRewardInfo>();

        foreach (XmlNode node in list)
        {
            StarsRewardInfo info = new StarsRewardInfo();

            // A missing attribute keeps its default (0 or an empty string). A present but
            // non-numeric value makes int.Parse throw.
            if (node.Attributes["stars"] != null)
                info.Stars = int.Parse(node.Attributes["stars"].Value);
            if (node.Attributes["number"] != null)
                info.RewardNumber = int.Parse(node.Attributes["number"].Value);
            if (node.Attributes["reward"] != null)
                info.Reward = node.Attributes["reward"].Value;

            _listOfRewards.Add(info);
        }

        // This pass needs every entry loaded, because each one is compared with the full list.
        // Example: stars 10, 20, 30 give 20, 30 and 0, and entries with equal star counts never
        // count as next.
        foreach (StarsRewardInfo reward in _listOfRewards)
        {
            reward.NextRewardStars = 0;
            List<StarsRewardInfo> temp = _listOfRewards.FindAll(delegate(StarsRewardInfo inf)
                {
                    return inf.Stars > reward.Stars;
                });

            if (temp.Count > 0)
            {
                foreach (StarsRewardInfo info in temp)
                {
                    // Zero marks "not yet set" and stays on the highest entry.
                    if (reward.NextRewardStars == 0 || reward.NextRewardStars > info.Stars)
                        reward.NextRewardStars = info.Stars;
                }
            }
        }
    }
}
