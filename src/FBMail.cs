using System;
using System.Collections.Generic;
using Lorvizo.Social;
using UnityEngine;

/// <summary>
/// The fuel mail over the social requests: one ask and one gift per friend, and one gift per
/// friend per day.
/// </summary>
public static class FBMail
{
    public const string TitleAsk = "Need fuel!";
    public const string MessageAsk = "Please send me some fuel!";
    public const string TitleSend = "A fuel gift!";
    public const string MessageSend = "Here is some fuel for you!";

    private const string SendedKey = "FBMailSendedTo_";

    public static List<FBRequest> GetUniqueAsks()
    {
        return GetUnique(FBRequest.FBRequestActionType.AskFor);
    }

    public static List<FBRequest> GetUniqueSends()
    {
        return GetUnique(FBRequest.FBRequestActionType.Send);
    }

    // The first pending request of each sender; later ones from the same friend are folded into it.
    private static List<FBRequest> GetUnique(FBRequest.FBRequestActionType type)
    {
        List<FBRequest> list = new List<FBRequest>();
        foreach (FBRequest request in FBLeaderboard.requests)
        {
            if (request.ActionType == type && request.State != FBRequest.FBRequestState.Deleted
                && list.Find(r => r.FromId == request.FromId) == null)
            {
                list.Add(request);
            }
        }
        return list;
    }

    // Answering a unique request uses up every request of that kind from that friend.
    public static void RemoveRequest(FBRequest request)
    {
        request.State = FBRequest.FBRequestState.Deleted;
        FBLeaderboard.requests.RemoveAll(r => r == request || r.FromId == request.FromId && r.ActionType == request.ActionType);
    }

    public static bool CanSendToUser(string userID)
    {
        string sended = PlayerPrefs.GetString(SendedKey + userID, string.Empty);
        return sended == string.Empty || DateTime.Now - new DateTime(long.Parse(sended)) >= TimeSpan.FromDays(1);
    }

    public static void SendedTo(string userID)
    {
        PlayerPrefs.SetString(SendedKey + userID, DateTime.Now.Ticks.ToString());
        PlayerPrefs.Save();
    }
}
