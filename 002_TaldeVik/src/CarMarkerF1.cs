/*
 * Holds references to a marker's two images and crosshair listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarMarkerF1 : MonoBehaviour
{
    public RawImage markerImage;
    public RawImage backgroundImage;
    public CrosshairListener crosshairListener;
}
