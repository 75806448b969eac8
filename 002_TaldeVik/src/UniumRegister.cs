/*
 * Unity component with no behaviour that holds an optional name string.
 */
using UnityEngine;

public class UniumRegister : MonoBehaviour
{
  public string OptionalName;
}
