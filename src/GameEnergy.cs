using System;
using UnityEngine;

/// <summary>
/// Fuel: a race or an endless run costs some, and one unit comes back every restore period until
/// the tank is full. Times are wall-clock and saved in Progress, so restoring goes on while the
/// game is closed.
/// </summary>
public static class GameEnergy
{
    /// <summary>
    /// Seconds between two fuel videos in the fuel shop.
    /// </summary>
    private const int ADVERT_DELAY = 300;

    /// <summary>
    /// The clock every fuel time is read from.
    /// </summary>
    public static Func<DateTime> Now = () => DateTime.UtcNow;

    public static bool showEnergy;

    public static int GetEnergy
    {
        get
        {
            Restore();
            return Progress.gameEnergy.energy;
        }
    }

    public static int GetMaximum
    {
        get { return PriceConfig.instance.energy.maxValue; }
    }

    public static bool isEnergyFull
    {
        get { return GetEnergy >= GetMaximum; }
    }

    /// <summary>
    /// Seconds it takes to restore one unit.
    /// </summary>
    public static float GetRestoreTime
    {
        get { return PriceConfig.instance.energy.restoreTime; }
    }

    /// <summary>
    /// Seconds gone towards the next unit.
    /// </summary>
    public static float GetTotalTime
    {
        get
        {
            Restore();
            if (Progress.gameEnergy.energy >= GetMaximum)
                return 0f;
            return (float)(Now() - Progress.gameEnergy.restoreStartTime).TotalSeconds;
        }
    }

    /// <summary>
    /// Time left to the next unit as mm:ss.
    /// </summary>
    public static string NextFuelTimer
    {
        get
        {
            var seconds = Mathf.Max(0, Mathf.CeilToInt(GetRestoreTime - GetTotalTime));
            return (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
        }
    }

    /// <summary>
    /// Coin prices of the fuel packs, in shop order.
    /// </summary>
    public static int[] Prices
    {
        get
        {
            var energy = PriceConfig.instance.energy;
            return new int[] { energy.fuelPack1Price, energy.fuelPack2Price, energy.fuelPack3Price, energy.fuelPack4Price };
        }
    }

    /// <summary>
    /// Fuel in each pack, in shop order.
    /// </summary>
    public static int[] Values
    {
        get
        {
            var energy = PriceConfig.instance.energy;
            return new int[] { energy.fuelPack1, energy.fuelPack2, energy.fuelPack3, energy.fuelPack4 };
        }
    }

    /// <summary>
    /// Adds whole units for the time passed and, when any came back, raises OnFuelChangedAct so
    /// the menu shows them; the menu calls it every frame. While the tank is full the restore
    /// clock stands at now, so the first unit spent starts a full period.
    /// </summary>
    public static void Restore()
    {
        var data = Progress.gameEnergy;
        var now = Now();
        var max = GetMaximum;
        if (data.energy >= max)
        {
            data.restoreStartTime = now;
            return;
        }

        var units = Math.Floor((now - data.restoreStartTime).TotalSeconds / GetRestoreTime);
        if (units <= 0)
            return;

        if (data.energy + units >= max)
        {
            data.energy = max;
            data.restoreStartTime = now;
        }
        else
        {
            data.energy += (int)units;
            data.restoreStartTime = data.restoreStartTime.AddSeconds(units * GetRestoreTime);
        }
        InterfaceControllersView.OnFuelChangedAct();
    }

    /// <summary>
    /// Packs may fill the tank over the maximum; fuel never goes below zero.
    /// </summary>
    public static void AddFuel(int value)
    {
        Restore();
        Progress.gameEnergy.energy = Mathf.Max(0, Progress.gameEnergy.energy + value);
    }

    public static bool GetFuelForRace()
    {
        return Spend(PriceConfig.instance.energy.eachStart);
    }

    public static bool GetFuelForEndless()
    {
        return Spend(PriceConfig.instance.energy.eachStartEndless);
    }

    /// <summary>
    /// Unlimited fuel costs nothing; otherwise the cost is taken only when the tank holds it.
    /// </summary>
    private static bool Spend(int cost)
    {
        if (Progress.gameEnergy.isInfinite)
            return true;

        Restore();
        if (Progress.gameEnergy.energy < cost)
            return false;

        Progress.gameEnergy.energy -= cost;
        return true;
    }

    /// <summary>
    /// Starts the restore period again from now.
    /// </summary>
    public static void Reset()
    {
        Progress.gameEnergy.restoreStartTime = Now();
    }

    public static void SetAdvertTime()
    {
        Progress.gameEnergy.advertTime = Now();
    }

    public static int SecondsToNextAdvertForFuel()
    {
        var left = ADVERT_DELAY - (Now() - Progress.gameEnergy.advertTime).TotalSeconds;
        return left > 0 ? (int)Math.Ceiling(left) : 0;
    }

    public static bool CanShowAdvertForFuel()
    {
        return SecondsToNextAdvertForFuel() <= 0;
    }
}
