/// <summary> Error codes that are passed to ErrorListeners </summary>
public enum GvrKeyboardError
{
  /// Unrecognized Error Code
  UNKNOWN = 0,

  /// Keyboard in "headset mode" didn't connect to the persistent server process. For example, maybe
  /// the service has crashed.
  SERVICE_NOT_CONNECTED = 1,

  /// The app requested a keyboard for an (HMD) locale for which there are no trained models. E.g.,
  /// the user changed their locale and the app didn't realize.
  NO_LOCALES_FOUND = 2,

  /// Something went wrong at init time (reading shaders, models, etc.).
  SDK_LOAD_FAILED = 3,
}
