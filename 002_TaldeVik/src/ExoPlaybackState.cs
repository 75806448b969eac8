/// <summary>
/// Player states in lifecycle order, numbered from one: Idle is 1, so Preparing is 2, Buffering 3,
/// Ready 4 and Ended 5, and a zero value names none of them.
/// </summary>
public enum ExoPlaybackState
{
	Idle = 1,
	
	/**
	 * The player is not able to immediately play the media, but is doing work toward being able to do
	 * so when {@link ExoPlayer#getPlayWhenReady()} is {@code true}. This state typically occurs when
	 * the player needs to buffer more data before playback can start.
	 */
	Preparing,
	
	Buffering,
	
	/**
	 * The player is able to immediately play from the current position. The player will be playing if
	 * {@link ExoPlayer#getPlayWhenReady()} is true, and paused otherwise.
	 */
	Ready,
	
	/**
	 * The player has finished playing the media.
	 */
	Ended
}
