/*
 * Loads kill messages from an XML config on construction and serves their text and colour by
 * integer id, or their integer id by string id. Integer ids are assigned in load order: each is
 * the list count before the message is added, so ids run 0, 1, 2 and match list indexes. Lookups
 * return the first match, or string.Empty, Color.white or -1 when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class KilledMessagesManager
{

    List<KilledMessage> _killedMessages = new List<KilledMessage>();

    public KilledMessagesManager()
    {
        Init();
    }

    public string GetKilledMessageById(int id)
    {
        KilledMessage killedMessage = _killedMessages.Find(delegate(KilledMessage km)
                        {
                            return km.GetID() == id;
                        });

        if (killedMessage == null)
        {
            return string.Empty;
        }
        return killedMessage.GetMessage();
    }

    public Color GetKilledMessageColorById(int id)
    {
        KilledMessage killedMessage = _killedMessages.Find(delegate(KilledMessage km)
                        {
                            return km.GetID() == id;
                        });

        if (killedMessage == null)
        {
            return Color.white;
        }
        return killedMessage.GetColor();
    }

    /// <summary>
    /// If two messages share a string id, the lower integer id is returned.
    /// </summary>
    public int GetKilledMessageId(string id)
    {
        KilledMessage killedMessage = _killedMessages.Find(delegate(KilledMessage km)
                    {
                        return km.GetMessageID() == id;
                    });

        if (killedMessage == null)
        {
            return -1;
        }
        return killedMessage.GetID();
    }

    #region Collapsed regions

    void Init()
    {
        // Requires the config to load and to contain a killed_messages root element.
        XmlDocument doc = Utils.LoadXMLConfig("Assets/Configs/XML/killed_messages.xml");
        XmlNode killedMessagesRoot = doc[KilledMessage.KILLED_MESSAGES_NODE];

        LoadKilledMessagesFromConfig(killedMessagesRoot);
    }

    void LoadKilledMessagesFromConfig(XmlNode killedMessagesRoot)
    {
        XmlNodeList killedMessagesNodeList = killedMessagesRoot.SelectNodes(KilledMessage.KILLED_MESSAGE_NODE);

        foreach (XmlNode KilledMessageNode in killedMessagesNodeList)
        {
            KilledMessage KilledMessage = new KilledMessage();
            KilledMessage.Load(KilledMessageNode, _killedMessages.Count);
            _killedMessages.Add(KilledMessage);
        }
    }

    #endregion

    class KilledMessage
    {

        private const string MESSAGE_ID = "id";
        private const string MESSAGE = "message";
        /// <summary>
        /// Serves as both the default for a missing channel and the divisor that scales it.
        /// </summary>
        private const float MESSAGE_COLOR_R = 255.0f;
        private const float MESSAGE_COLOR_G = 255.0f;
        private const float MESSAGE_COLOR_B = 255.0f;
        public const string KILLED_MESSAGES_NODE = "killed_messages";
        public const string KILLED_MESSAGE_NODE = "killed_message";




        string _messageId;
        int _id;
        string _message;
        Color _color;

        #region Collapsed regions

        public KilledMessage() { }

        public void Load(XmlNode node, int id)
        {
            _messageId = XmlHelper.GetStringAttribute(node, MESSAGE_ID, string.Empty);
            _message = XmlHelper.GetStringAttribute(node, MESSAGE, string.Empty);
            // Channels are given on a 0–255 scale and divided by 255 into Unity's 0–1 range. A
            // missing channel defaults to 255 and becomes 1, so a node with no colour attributes
            // is white, and colorR 51 gives 0.2. The three-argument Color constructor sets alpha
            // to 1.
            _color = new Color(XmlHelper.GetFloatAttribute(node, "colorR", MESSAGE_COLOR_R) / MESSAGE_COLOR_R,
                               XmlHelper.GetFloatAttribute(node, "colorG", MESSAGE_COLOR_G) / MESSAGE_COLOR_G,
                               XmlHelper.GetFloatAttribute(node, "colorB", MESSAGE_COLOR_B) / MESSAGE_COLOR_B);
            _id = id;
        }

        public int GetID()
        {
            return _id;
        }

        public string GetMessage()
        {
            return _message;
        }

        public Color GetColor()
        {
            return _color;
        }

        public string GetMessageID()
        {
            return _messageId;
        }
        #endregion
    }
}
