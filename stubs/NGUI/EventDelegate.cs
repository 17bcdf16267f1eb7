// Stand-in for NGUI's EventDelegate: wraps a callback to run later.
public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    public void Execute() { if (callback != null) callback(); }
}
