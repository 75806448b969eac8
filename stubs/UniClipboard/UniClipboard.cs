// Stand-in for UniClipboard: a clipboard kept in memory.
public static class UniClipboard
{
    static string text = string.Empty;

    public static void SetText(string value)
    {
        text = value ?? string.Empty;
    }
}
