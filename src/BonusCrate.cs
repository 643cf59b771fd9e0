using UnityEngine;
using LitJson;

/// <summary>
/// Bonus crate entry; Weight is its share in a weighted random pick among crates.
/// </summary>
public class BonusCrate
{
    public BonusCrateType Type;
    
    /// <summary>
    /// Очки
    /// </summary>
    public float Param1;
    
    /// <summary>
    /// Количество мин
    /// </summary>
    public float Param2;
    
    /// <summary>
    /// Вес для выбора контейнера
    /// </summary>
    public float Weight;
}
