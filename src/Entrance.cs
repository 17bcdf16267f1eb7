/// <summary>
/// What the race scene builds when it starts, and whether it is a garage test drive.
/// </summary>
public static class Entrance
{
    public static bool useGround = true;
    public static bool useDecor = true;
    public static bool useObjects = true;
    public static bool useCollectible = true;
    public static bool useEnemies = true;
    public static bool useTriggers = true;
    public static bool usePrefabs = true;
    public static bool useParallax = true;
    public static bool useShadows = true;
    public static bool useScraps = true;
    public static bool usePool = true;
    public static bool useRocketsPool = true;
    public static bool useCar = true;
    public static bool useGUI = true;
    public static bool useSettings = true;

    public static bool isTestLevel;
    public static int testCarIndex = -1;
    public static bool afterTestDrive;
}
