// Stand-in for the CEC3Score score service: no network; posted scores and score requests are recorded.
using System.Collections.Generic;

public class CEC3Score
{
    static readonly CEC3Score instance = new CEC3Score();

    public static CEC3Score GetInstance() { return instance; }

    public readonly List<KeyValuePair<long, int>> Posted = new List<KeyValuePair<long, int>>();
    public readonly List<string> Requested = new List<string>();

    public void PostScore(long userId, int score) { Posted.Add(new KeyValuePair<long, int>(userId, score)); }
    public void GetScore(string userId) { Requested.Add(userId); }
}
