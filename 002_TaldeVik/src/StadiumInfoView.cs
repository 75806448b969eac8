using UnityEngine;

/// <summary>
/// The suite's stadium information panel; the suite manager holds it as its output view.
/// </summary>
public class StadiumInfoView : MonoBehaviour
{
}
