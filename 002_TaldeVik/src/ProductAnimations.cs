using UnityEngine;

public class Product : MonoBehaviour
{
    public GameObject buyButton;
    public string buyAdress;
    public Animator animator;
}

public class ProductAnimations : MonoBehaviour
{
    public LayerMask productMask;
    public LayerMask productBgMask;

    private Product currentProduct;
    private Collider currentProductCollider;

    private float timeProductOut;

    // Start is called before the first frame update
    private void Start()
    {
        for (var i = 0; i <= transform.childCount - 1; i++)
        {
            var child = transform.GetChild(i);
            child.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    private void Update()
    {
        CheckRay();

        UpdateProduct();
    }

    //Checks to see if this ray hit an object in interaction layer and disables previous product if not the same as before
    private void CheckRay()
    {
        var ray = new Ray(Camera.main.transform.position, Camera.main.transform.forward);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, productBgMask))
        {
            timeProductOut = 0;
        }
        else
        {
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, productMask))
            {
                if (hit.collider != currentProductCollider)
                {
                    if (currentProduct != null) currentProduct.animator.SetBool("Hover", false);

                    hit.collider.GetComponent<Product>().animator.SetBool("Hover", true);
                    currentProduct = hit.collider.GetComponent<Product>();
                    currentProductCollider = hit.collider;
                    currentProduct.buyButton.SetActive(PlatformManager.IsCardboard());
                }
            }
            else
            {
                currentProductCollider = null;
            }
        }
    }


    //If not hitting collider, it will progressivily disable the product skin
    private void UpdateProduct()
    {
        if (currentProductCollider == null)
        {
            if (currentProduct != null)
            {
                timeProductOut += Time.deltaTime * 0.5f; //Half of time multiplier
            }
        }
        else
        {
            timeProductOut = 0;
        }

        if (currentProduct != null)
            if (timeProductOut >= 2)
            {
                timeProductOut = 0;
                currentProduct.animator.SetBool("Hover", false);
                currentProduct = null;
            }
    }

    public void GoToProduct()
    {
        Application.OpenURL(currentProduct.buyAdress);
    }
}
