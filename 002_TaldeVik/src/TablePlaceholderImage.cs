/*
 * Shows the placeholder image while there is no current content or the current content has the
 * same id as the injected default content. Any other content hides it.
 */
using TaldeVik.Data;
using TaldeVik.Environment;
using UniRx;
using UnityEngine;
using Zenject;

public class TablePlaceholderImage : MonoBehaviour
{
    [Inject] private EnvironmentProvider environmentProvider;
    [Inject] private Content defaultContent;

    [SerializeField] private GameObject placeholderImage;
    [SerializeField] private GameObject Loader;

    private void Awake()
    {
        environmentProvider.CurrentContent.Subscribe(content =>
        {
            if (content == null || content.id == defaultContent.id)
                placeholderImage.SetActive(true);
            else
                placeholderImage.SetActive(false);
        });
    }
}
