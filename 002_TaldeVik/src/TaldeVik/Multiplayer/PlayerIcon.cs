/*
 * Displays a player's avatar in one of two forms: a tinted default image for anonymous players, or
 * a picture loaded from a URL for social ones. SetColor tints the default image and the border.
 * Clear hides the whole root, and either Set call shows it again.
 */
using TaldeVik.Core;
using UnityEngine;
using UnityEngine.UI;

namespace TaldeVik.Multiplayer
{
    public class PlayerIcon : MonoBehaviour
    {
        [SerializeField] private GameObject root;
        [SerializeField] private GameObject defaultProfileRoot;
        [SerializeField] private Image defaultProfileImage;
        [SerializeField] private GameObject socialProfileRoot;
        [SerializeField] private URLImage socialProfileImage;
        [SerializeField] private Image pictureBorder;

        public void SetColor(Color color)
        {
            defaultProfileImage.color = color;
            pictureBorder.color = color;
        }

        public void SetAsAnonymous()
        {
            root.SetActive(true);
            socialProfileRoot.SetActive(false);
            defaultProfileRoot.SetActive(true);
        }

        public void SetAsSocial(string socialProfilePicURL)
        {
            root.SetActive(true);
            defaultProfileRoot.SetActive(false);
            socialProfileRoot.SetActive(true);
            socialProfileImage.SetImage(socialProfilePicURL);
        }

        public void Clear()
        {
            root.SetActive(false);
        }
    }
}
