/*
 * Turns player button presses into timed power-ups. Each frame it checks the damage-boost and
 * air-strike buttons. If the player has stock, it takes the next item from player data, records it
 * as the active power-up of its type, starts a timer and announces the start; otherwise it opens
 * an in-game store and tries again once the store closes. The timer clears the entry and announces
 * the end only if no newer power-up of the same type has replaced it. Static access goes through
 * the instance set in Awake, so the static helpers need a live PowerupRoot.
 */
using Syleren.AIHuman;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerupRoot : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; a second PowerupRoot would overwrite it.
    /// </summary>
    private static PowerupRoot _instance = null;
    private static PowerupRoot Instance
    {
        get { return _instance;}
    }

    /// <summary>
    /// Holds at most one active power-up per type; a new one of the same type replaces the old.
    /// </summary>
    private Dictionary<Type, PowerupBase> _powerupDictionary = new Dictionary<Type, PowerupBase>();

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        UpdateInput();
    }

    private void UpdateInput()
    {
        if (GameInput.GetButtonUp(GameInput.Buttons.ExtraDamage))
        {
            if (CanPlayerUseDamageBoost())
            {
                UseDamageBoost();
            }
            else
            {
                // The close callback re-checks the stock, so closing the store without buying does
                // nothing.
                InMissionStore store = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindDamageBoostShopItems());
                store.AddOnCloseDelegate(TryUseDamageBoost);
            }
        }

        if (GameInput.GetButtonUp(GameInput.Buttons.AirStrike))
        {
            if (CanPlayerUseAirStrike())
            {
                UseAirStrike();
            }
            else
            {
                InMissionStore store = PopupManager.CreateInGameStorePopup(Singleton.MiscellaneousManager.FindAirStrikeShopItems());
                store.AddOnCloseDelegate(TryUseAirStrike);
            }
        }
    }

    #region additional damage
    private bool CanPlayerUseDamageBoost()
    {
        return (Singleton.PlayerData.DamageBoostAmount > 0);
    }

    private void UseDamageBoost()
    {
        PowerupExtraDamage extraDamage = Singleton.PlayerData.GetNextDamageBoost();
        GameAnalytics.ConsumableUsed("extradamage", "extradamage");
        GameAnalyticsKontagent.ConsumableUsed("extradamage");
        AddPowerup(extraDamage);
        StartCoroutine(PowerupAction(extraDamage));
        GameMessenger.Send(GameMessenger.Messages.PlayerStartUsePowerup, extraDamage);
    }

    private void TryUseDamageBoost()
    {
        if (CanPlayerUseDamageBoost())
        {
            UseDamageBoost();
        }
    }
    #endregion

    #region air strike
    private bool CanPlayerUseAirStrike()
    {
        return (Singleton.PlayerData.AirStrikeAmount > 0);
    }

    private void UseAirStrike()
    {
        PowerupAirStrike airStrike = Singleton.PlayerData.GetNextAirStrike();
        GameAnalytics.ConsumableUsed("airstrike", "airstrike"); 
        GameAnalyticsKontagent.ConsumableUsed("airstrike");
        AddPowerup(airStrike);
        StartCoroutine(PowerupAction(airStrike));
        GameMessenger.Send(GameMessenger.Messages.PlayerStartUsePowerup, airStrike);
    }

    private void TryUseAirStrike()
    {
        if (CanPlayerUseAirStrike())
        {
            UseAirStrike();
        }
    }
    #endregion

    /// <summary>
    /// Keyed by the compile-time type T rather than the object's runtime type, so lookups must use
    /// the same T that was used when adding.
    /// </summary>
    private static void AddPowerup<T>(T powerup) where T : PowerupBase
    {
        Type tempType = typeof(T);
        if (Instance._powerupDictionary.ContainsKey(tempType))
        {
            Instance._powerupDictionary[tempType] = powerup;
        }
        else
        {
            Instance._powerupDictionary.Add(tempType, powerup);
        }
    }

    /// <summary>
    /// Returns null when no power-up of type T is active.
    /// </summary>
    private static T GetPowerup<T>() where T : PowerupBase
    {
        Type tempType = typeof(T);
        T powerup = null;
        if (Instance._powerupDictionary.ContainsKey(tempType))
        {
            powerup = Instance._powerupDictionary[tempType] as T;
        }

        return powerup;
    }

    public static T GetActivePowerup<T>() where T : PowerupBase
    {
        return GetPowerup<T>();
    }

    private IEnumerator PowerupAction<T>(T powerup) where T : PowerupBase
    {
        // ActionTime is taken as whole seconds.
        float time = powerup.ActionTime;
        yield return new WaitForSeconds(time);
        Type powerupType = typeof(T);
        PowerupBase current;
        // Reference equality matters here. If boost A (10 s) starts at 0 and boost B at 5, A's
        // timer at 10 finds B and leaves it, and B is removed at 15.
        if (Instance._powerupDictionary.TryGetValue(powerupType, out current) && object.ReferenceEquals(current, powerup))
        {
            Instance._powerupDictionary.Remove(powerupType);
            GameMessenger.Send(GameMessenger.Messages.PlayerEndUsePowerup, powerup);
        }
    }
}
