/*
 * Unity component that only holds a URL string set in the inspector.
 */
using UnityEngine;

public class UniumMinion : MonoBehaviour {
	public string URL;
}
