/*
 * Registers this object and any extra listeners with its HoverDetector in Awake, then stamps each
 * hover start and turns the gap to hover end into milliseconds. Enabling the component also resets
 * the start time.
 */
using UnityEngine;

public class AnalyticsTrigger : Coroutiner {

    HoverDetector hoverDetector;
    [SerializeField] private string ROIName;
    [SerializeField] private GameObject[] extraListeners;
        
    private float hoverStartTime;
    private float timeSpentOnZone;

        
    public void Awake()
    {
        hoverDetector = gameObject.GetComponent<HoverDetector>();
        HoverDetector.HoverDetectorParams param = new HoverDetector.HoverDetectorParams();

        // One extra slot holds this object itself, placed last: two extra listeners give a length
        // of three, with this object at index 2.
        GameObject[] listListeners = new GameObject[extraListeners.Length + 1];
        for (int i = 0; i < extraListeners.Length; i++)
        {
            listListeners[i] = extraListeners[i];
        }
        listListeners[listListeners.Length - 1] = this.gameObject;

        param.listeners = listListeners;
        param.xRayCollider = true;

        hoverDetector.Init(param);
        hoverDetector.onHoverStart += handleOnHoverStart;
        hoverDetector.onHoverEnd += handleOnHoverEnd;
    }
        
    private void OnEnable()
    {
        hoverStartTime = Time.realtimeSinceStartup;
    }

    void handleOnHoverStart()
    {
        hoverStartTime = Time.realtimeSinceStartup;
    }

    void handleOnHoverEnd()
    {
        timeSpentOnZone = (Time.realtimeSinceStartup - hoverStartTime) * 1000;        
    }
}
