/*
 * Passes a received URL to this GameObject's URLImage, looking it up again on each call and doing
 * nothing if it is absent.
 */
using TaldeVik.Customization;
using TaldeVik.Core;
using UnityEngine;

public class URLReceiver : MonoBehaviour, IReceiver<string>
{

    URLImage _urlImage;

    void Start()
    {
        _urlImage = gameObject.GetComponent<URLImage>();
    }

    public void Receive(string item)
    {
        _urlImage = gameObject.GetComponent<URLImage>();
        if (_urlImage != null)
            _urlImage.SetImage(item);
    }
}
