/*
 * Empty component; Unity adds a UniumComponent to any GameObject it joins.
 */
using UnityEngine;

[RequireComponent(typeof(UniumComponent))]
public class UniumSimulate : MonoBehaviour 
{
}
