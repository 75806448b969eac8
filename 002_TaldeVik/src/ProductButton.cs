/*
 * Opens the URL set in the inspector and shows or hides the button container, where Hide(true)
 * deactivates it.
 */
using UnityEngine;

public class ProductButton : MonoBehaviour
{
    [SerializeField] private GameObject buttonContainer;
    [SerializeField] private string productAdress;
    public Collider mwbutton;

    public void GoToProduct()
    {
        Application.OpenURL(productAdress);
    }

    public void Hide(bool hide)
    {
        buttonContainer.SetActive(!hide);
    }
}
