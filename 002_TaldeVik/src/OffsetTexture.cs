using UnityEngine;
using UnityEngine.UI;

public class OffsetTexture : MonoBehaviour
{
    [SerializeField] private float speed;
    private Material thisMat;

    // Start is called before the first frame update
    private void Start()
    {
        if (GetComponent<MeshRenderer>() != null) thisMat = GetComponent<MeshRenderer>().sharedMaterial;
    }

    // Update is called once per frame
    private void Update()
    {
        var offset = Time.time * speed * 0.1f;
        if (thisMat != null) thisMat.SetTextureOffset("_MainTex", new Vector2(offset, 0));
    }

    //EventTrigger dont send floats
    public void SetSpeed(string value)
    {
        speed = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
    }
}
