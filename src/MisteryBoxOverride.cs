/*
 * Reads mystery box overrides from an XML config string. Each
 * mistery_box_override/overrides/override node becomes an Override: a timed window from
 * BaseTimingInfo plus an optional list of mystery boxes.
 */
using System.Xml;
using System.Collections.Generic;
using Zenmetor.Localization;
using UnityEngine;

public class MisteryBoxOverride {
    public List<Override> overrides;

    public MisteryBoxOverride() {
    }

    private void Print() {
        if (!LoggerSingleton<UpgradeConfigLogger>.IsEnabledFor(20)) {
            return;
        }
        for (int i = 0; i < overrides.Count; i++) {
            overrides[i].Print();
        }
    }

    public void Load(string doc) {
        // Empty input, a failed load or a missing node list returns early and leaves overrides as
        // they were.
        if (doc == null || doc == string.Empty) {
            return;
        }
        XmlDocument xml = Utils.LoadXMLConfig(doc);
        if (xml == null) {
            return;
        }

        XmlNodeList nodeOverriden = xml.SelectNodes("mistery_box_override/overrides/override");
        if (nodeOverriden == null) {
            return;
        }

        this.overrides = new List<Override>();

        foreach (XmlNode ov in nodeOverriden) {
            Override ovHolder = new Override();
            ovHolder.Load(ov);
            this.overrides.Add(ovHolder);
        }
    }

    public class Override : BaseTimingInfo {
        public Override() {
        }

        public List<MisteryBox> MisteryBoxs {
            get {
                return _misteryBoxs.ListMisteryBox;
            }
        }

        private MisteryBoxList _misteryBoxs;

        public override void Print() {
            base.Print();
        }

        public override void Load(XmlNode nodeOverride) {
            // Timings are read first, from the same node.
            base.Load(nodeOverride);
            // MisteryBoxs reads _misteryBoxs, which is set only when this child node exists.
            XmlNode nodeMisteries = nodeOverride.SelectSingleNode("mistery_box");
            if (nodeMisteries == null) {
                return;
            }
            _misteryBoxs = new MisteryBoxList();
            _misteryBoxs.Load(nodeMisteries);
        }
    }
}
