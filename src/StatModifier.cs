/*
 * Loads stat modifiers and spy reward data from XML nodes. ModifierData holds score, damage and
 * instant-kill factors, and WeaponCategoryModifier attaches one of these to a weapon type.
 * SpyModifier wraps a wave range around a SpyInfo. Each SpyInfo needs Load and then Init, so that
 * its table id resolves to an AxisPlanesTable, whose weighted random pick becomes the AP reward.
 */
using UnityEngine;
using System;
using System.Xml;

public class ModifierData
{
    /// <summary>
    /// All three factors default to 1.0, and a null node or a missing attribute leaves that neutral
    /// value in place.
    /// </summary>
    private float _score                = 1.0f;
    private float _damage               = 1.0f;
    private float _instaKillChance      = 1.0f;

    public float Score { get { return _score; }}
    public float Damage { get { return _damage; } }
    public float InstaKillChance { get { return _instaKillChance; } }

    public void Load(XmlNode modifierDataNode)
    {
        if(modifierDataNode == null)
        {
            return;
        }

        _score              = XmlHelper.GetFloatAttribute(modifierDataNode, "score", 1.0f);
        _damage             = XmlHelper.GetFloatAttribute(modifierDataNode, "damage", 1.0f);
        _instaKillChance    = XmlHelper.GetFloatAttribute(modifierDataNode, "insta_kill_chance", 1.0f);
    }
}

public class WeaponCategoryModifier
{
    private WeaponType      _weaponType;
    private ModifierData    _modifierData;

    public WeaponType WeaponType { get { return _weaponType; } }
    public ModifierData ModifierData { get { return _modifierData; } }

    public void Load(XmlNode weaponCategoryModifierNode)
    {
        if(weaponCategoryModifierNode == null)
        {
            return;
        }

        string typeStr = XmlHelper.GetStringAttribute(weaponCategoryModifierNode, "type");
        // Enum.IsDefined needs an exact member name; an unknown type, or NONE, returns early and
        // leaves ModifierData null, so callers have to check for null.
        if(!Enum.IsDefined(typeof(WeaponType), typeStr))
        {
            return;
        }

        _weaponType = (WeaponType)Enum.Parse(typeof(WeaponType), XmlHelper.GetStringAttribute(weaponCategoryModifierNode, "type"));
        if(_weaponType == WeaponType.NONE)
        {
            return;
        }

        _modifierData = new ModifierData();
        _modifierData.Load(weaponCategoryModifierNode);
    }
}

public class SpyInfo
{
    /// <summary>
    /// Missing attributes load as -1 here, unlike the 1.0 defaults used by ModifierData.
    /// </summary>
    private float _appearProbOnWave;
    private int _maxSpiesNumberOnPerEvent;
    private string _axisPalnesTableId;
    private AxisPlanesTable _axisPalnesTable;

    public float AppearProbOnWave { get { return _appearProbOnWave; } }
    public int MaxSpiesNumberOnWavePerEvent { get { return _maxSpiesNumberOnPerEvent; } }

    public void Load(XmlNode spyNode)
    {
        if(spyNode == null)
        {
            return;
        }

        _appearProbOnWave           = XmlHelper.GetFloatAttribute(spyNode, "appearProbOnWave", -1f);
        _maxSpiesNumberOnPerEvent   = XmlHelper.GetIntAttribute(spyNode, "maxSpiesNumberOnWavePerEvent", -1);
        _axisPalnesTableId          = XmlHelper.GetStringAttribute(spyNode, "axisPlaneTableId");
    }

    public void Init(System.Collections.Generic.List<AxisPlanesTable> axisPlanesTables)
    {
        if(axisPlanesTables == null)
        {
            return;
        }

        // Takes the first table whose id matches; with no match the table stays null and
        // GetRewardAP returns 0.
        _axisPalnesTable = axisPlanesTables.Find(apt => apt._id == _axisPalnesTableId);
    }

    public int GetRewardAP()
    {
        if(_axisPalnesTable == null)
        {
            return 0;
        }
        return _axisPalnesTable.GetAxisPlane();
    }
}

public class SpyModifier
{
    private SpyInfo     _spyInfo;
    /// <summary>
    /// -1 is the value kept when minwave or maxwave is absent.
    /// </summary>
    private int _minWave            = -1;
    private int _maxWave            = -1;

    public int MinWave { get { return _minWave; } }
    public int MaxWave { get { return _maxWave; } }

    public SpyInfo SpyInfo { get { return _spyInfo; } }

    public void Load(XmlNode spyNode)
    {
        if(spyNode == null)
        {
            return;
        }

        _minWave = XmlHelper.GetIntAttribute(spyNode, "minwave", -1);
        _maxWave = XmlHelper.GetIntAttribute(spyNode, "maxwave", -1);
        _spyInfo = new SpyInfo();
        _spyInfo.Load(spyNode);
    }

    /// <summary>
    /// Does nothing before Load, since only Load creates the SpyInfo.
    /// </summary>
    public void Init(System.Collections.Generic.List<AxisPlanesTable> axisPlanesTables)
    {
        if(_spyInfo == null)
        {
            return;
        }

        _spyInfo.Init(axisPlanesTables);
    }
}

public class AxisPlanesTable
{
    public string _id = string.Empty;
    private System.Collections.Generic.List<AxisPlanes> _axisPlanes = null;
    /// <summary>
    /// Sum of every entry's weight, built up during Load; it is the upper bound of the random roll.
    /// </summary>
    private float _maxWeight = 0;

    public void Load(XmlNode node)
    {
        if(node == null)
        {
            return;
        }

        _id = XmlHelper.GetStringAttribute(node, "id");
        XmlNodeList axisPlanesNode = node.SelectNodes("axis_plane");
        if(axisPlanesNode != null)
        {
            _axisPlanes = new System.Collections.Generic.List<AxisPlanes>();
            for(int i = 0; i < axisPlanesNode.Count; ++i)
            {
                AxisPlanes axisPlanes = new AxisPlanes();
                axisPlanes.Load(axisPlanesNode[i]);
                _axisPlanes.Add(axisPlanes);
                _maxWeight += axisPlanes._weight;
            }
        }
    }

    /// <summary>
    /// Rolls a value between 0 and the total weight, then subtracts each weight in turn until the
    /// roll fits. With weights 1 and 3 (total 4), a roll of 2.5 is above 1, drops to 1.5 and falls
    /// within the second weight, so that entry's value is returned.
    /// </summary>
    public int GetAxisPlane()
    {
        float weight = UnityEngine.Random.Range(0.0f, _maxWeight);
        for(int i = 0; i < _axisPlanes.Count; ++i)
        {
            if(weight <= _axisPlanes[i]._weight)
            {
                // The value is stored as a float and floored to an int, so 2.7 gives 2.
                return Mathf.FloorToInt(_axisPlanes[i]._axisPlanes);
            }
            weight -= _axisPlanes[i]._weight;
        }
        // Returned when no entry is picked, such as when the table has no entries.
        return 0;
    }

    private class AxisPlanes
    {
        public float _weight;
        public float _axisPlanes;

        public void Load(XmlNode node)
        {
            // A missing weight or value loads as 0, and an entry with weight 0 is picked only by
            // an exact-zero roll before it.
            _weight = XmlHelper.GetFloatAttribute(node, "weight", 0);
            _axisPlanes = XmlHelper.GetFloatAttribute(node, "value", 0);
        }
    }
}
