/// <summary>
/// The weather effects a level trigger can switch on; each has a "Weather_" prefab in Resources.
/// </summary>
public enum WeatherType
{
    None,
    Snow
}
