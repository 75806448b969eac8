// Stand-in for the Branch SDK's Android bridge: it only keeps the key it is given.
// (The Branch enums the app uses are the project's own copies.)
public static class BranchAndroidWrapper
{
    public static string BranchKey { get; private set; }

    public static void setBranchKey(string branchKey)
    {
        BranchKey = branchKey;
    }
}
