/// <summary>
/// Gaze callbacks come in a fixed order: OnGazeEnter, then zero or more OnGazeTrigger calls, then
/// OnGazeExit, so state set up on enter can be released on exit.
/// </summary>
public interface IGvrGazeResponder {
    /// Called when the user is looking on a GameObject with this script,
    /// as long as it is set to an appropriate layer (see GvrGaze).
    void OnGazeEnter();

    /// Called when the user stops looking on the GameObject, after OnGazeEnter
    /// was already called.
    void OnGazeExit();


    /// Called when the Cardboard trigger is used, between OnGazeEnter
    /// and OnGazeExit.
    void OnGazeTrigger();
}
