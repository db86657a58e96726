// Stand-in for the social SDK: Init completes at once and calls the completion delegate.
namespace Facebook
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
}

public static class FB
{
    public static bool IsInitialized { get; private set; }
    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        IsInitialized = true;
        onInitComplete?.Invoke();
    }
}
