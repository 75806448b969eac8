/// <summary>
/// String keys shared by code that writes and reads the same hashtable entries, covering seat,
/// stadium view, playback start, gaze, score, time leap, profile and spectator data. Several
/// constants differ from their own text, so code must use the constant and not its name.
/// </summary>
public static class HashtableKeys
{
	public const string SEAT_NUMBER_KEY = "SEAT_NUMBER_KEY";
	public const string STADIUM_VIEW_ID_KEY = "STADIUM_VIEW_NUMBER_KEY";
	public const string SEATING_TIME = "SEATING_TIME";
	public const string PLAYBACK_START_TIME_KEY = "PLAYBACK_TIME_KEY";
	public const string GAZING_AT_TABLE_KEY = "GAZING_AT_TABLE";
	public const string SCORE_LIVE_DATA = "SCORE_LIVE_DATA";
	public const string TIME_LEAP_LIVE_DATA = "TIME_LEAP_LIVE_DATA";
	public const string PROFILE_ID_KEY = "PROFILE_ID_KEY";
	public const string PROFILE_IMAGE_NAME_KEY = "PROFILE_IMAGE_NAME_KEY";
	public const string PROFILE_PLAYER_NAME_KEY = "PROFILE_PLAYER_NAME_KEY";
	public const string SPECTATOR_MODE_ENABLED = "SPECTATOR_MODE_ENABLED";
}
