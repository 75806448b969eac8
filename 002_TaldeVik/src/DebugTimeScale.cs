/*
 * Lets the number keys 0 to 9 set Time.timeScale from a serialized table during play, logging each
 * change with this GameObject as the log's context so clicking the message selects it.
 */
using UnityEngine;

public class DebugTimeScale : MonoBehaviour {

  /// <summary>
  /// Index i holds the scale for key i, so the array needs at least ten entries or the higher keys
  /// throw IndexOutOfRangeException. Key 0 gives 0, which pauses scaled time while Update still
  /// keeps reading keys.
  /// </summary>
  [SerializeField] private float[] timeScaleSpeed = new float[] { 0.0f, 0.05f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 1.0f };

  // Update is called once per frame
  void Update() {
    // The else-if chain applies at most one key per frame, the lowest-numbered one pressed;
    // pressing 3 and 7 together sets 0.2 with the default table.
    if (Input.GetKeyDown(KeyCode.Alpha0)) {
      Time.timeScale = timeScaleSpeed[0];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[0], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha1)) {
      Time.timeScale = timeScaleSpeed[1];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[1], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha2)) {
      Time.timeScale = timeScaleSpeed[2];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[2], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha3)) {
      Time.timeScale = timeScaleSpeed[3];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[3], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha4)) {
      Time.timeScale = timeScaleSpeed[4];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[4], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha5)) {
      Time.timeScale = timeScaleSpeed[5];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[5], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha6)) {
      Time.timeScale = timeScaleSpeed[6];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[6], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha7)) {
      Time.timeScale = timeScaleSpeed[7];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[7], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha8)) {
      Time.timeScale = timeScaleSpeed[8];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[8], this.gameObject);
    } else if (Input.GetKeyDown(KeyCode.Alpha9)) {
      Time.timeScale = timeScaleSpeed[9];
      Debug.Log("---  TimeScale set to " + timeScaleSpeed[9], this.gameObject);
    }
  }
}
