/*
 * Sets the device audio session up for playback at start (ProjectInitializer). The session is
 * the platform's own; there is nothing to set here.
 */
public static class AudioSessionCategory
{
    public static void Initialize()
    {
    }
}
