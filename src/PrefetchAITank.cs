/*
 * Holds an id, a spawner reference and two counts as plain fields.
 */
using System.Xml.Serialization;
using UnityEngine;
using LitJSON;

public class PrefetchAITank
{
    public string id = string.Empty;
    public AITankSpawner spawner;
    public int count;
    public int newCount;
}
