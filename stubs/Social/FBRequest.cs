// Stand-in for Lorvizo.Social.FBRequest: an incoming Facebook app request (a gift sent, or a gift asked for).
namespace Lorvizo.Social
{
    public class FBRequest
    {
        public enum FBRequestActionType { Send, AskFor }
        public enum FBRequestState { Pending, Deleted }

        public string FromId;
        public string FromName;
        public FBRequestActionType ActionType;
        public FBRequestState State;
    }
}
