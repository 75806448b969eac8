/*
 * Runs one icon carousel for a single customization attribute. Init gathers every selection of
 * that attribute across all collections into ids. It then fills loadedImages from bundle
 * thumbnails or starts a download for each selection, and wires the arrows. Arrow clicks and
 * swipes queue a slide that shifts currentIndex by one and then reports the new ID through the
 * callback given to Init. Refresh fills each icon slot around currentIndex, and each slot's
 * coroutine waits until its texture is loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TaldeVik.Services.VrInput;
using Zenject;

namespace TaldeVik.Multiplayer.Customization
{
    public class CustomizationMenuSelector : Coroutiner, ISwipeHandler
    {
        /// <summary>
        /// When set, icons come from the loaded bundle assets through CustomizationManager instead
        /// of from each selection's thumbnail URL.
        /// </summary>
        [SerializeField] bool assetIsThumbnail;
        [SerializeField] Texture2D nullSymbol;
        [SerializeField] CustomizationGUIElements guiElements;
        [Serializable] class CustomizationGUIElements {
            public Button rightArrow;
            public Button leftArrow;
            public Transform paginatorRoot;
            public RawImage[] iconViews;
        }
        const float PAGINATE_MOVE_TIME = 0.5f;

        [Inject] CustomizationManager customizationManager;

        /// <summary>
        /// Every selection of this carousel's attribute in catalogue order; loadedImages and the
        /// loader list use the same indices.
        /// </summary>
        LivatarCustomizationID[] ids;
        GameObject currentSelectionModel;
        int currentIndex;
        bool isPaginating;
        /// <summary>
        /// An entry stays null until its texture is set, and ApplyImageCoroutine waits on that.
        /// </summary>
        Texture2D[] loadedImages;
        Action<LivatarCustomizationID> swipeCallback;

        public void Init(
            CustomizationDatabase database, string attributeID, Action<LivatarCustomizationID> callback)
        {
            List<WWW> loaders = new List<WWW>();
            swipeCallback = callback;

            // cache options
            List<LivatarCustomizationID> ids = new List<LivatarCustomizationID>();
            foreach (CustomizationCollectionData collectionData in database.collectionsData)
            {
                foreach (CustomizationAttribute attribute in collectionData.attributes)
                {
                    if (attribute.attributeID == attributeID)
                    {
                        foreach (CustomizationSelectionData selection in attribute.selections)
                        {
                            if (!assetIsThumbnail) {
                                // cache icon download, if we don't have thumbnail array
                                string url = selection.thumbURL;
                                if (!string.IsNullOrEmpty(url)) {
                                    loaders.Add(new WWW(url));
                                } else {
                                    // A null entry keeps the loader list aligned with ids;
                                    // LoadImageCoroutine turns it into the null symbol.
                                    loaders.Add(null);
                                }
                            }

                            // cache id
                            ids.Add(new LivatarCustomizationID(
                                collectionData.collectionID, attribute.attributeID, selection.selectionID)
                            );
                        }
                    }
                }
            }
            // The local list shadows the field, so the field is set here and read through this.ids
            // after this line.
            this.ids = ids.ToArray();
            loadedImages = new Texture2D[this.ids.Length];

            if (assetIsThumbnail) {
                // load in thumbnails if available
                for (int i = 0; i < this.ids.Length; i++) {
                    LivatarCustomizationID id = this.ids[i];
                    UnityEngine.Object obj;
                    if (customizationManager.TryLoadAsset(id, out obj)) {
                        loadedImages[i] = (Texture2D)obj;
                    } else {
                        // default to null texture
                        loadedImages[i] = nullSymbol;
                    }
                }
            } else {
                // download icon textures
                for (int i  = 0; i < loaders.Count; i++) {
                    StartPersistentCoroutine(LoadImageCoroutine(i, loaders[i]));
                }
            }

            // initiate left/right arrows
            if (guiElements != null) {
                // The left arrow slides left, which steps currentIndex down by one; the callback
                // reports the ID reached once the slide ends.
                guiElements.leftArrow.onClick.AddListener(() => {
                    Paginate(true, () => {
                        callback(this.ids[currentIndex]);
                    });
                });
                guiElements.rightArrow.onClick.AddListener(() => {
                    Paginate(false, () => {
                        callback(this.ids[currentIndex]);
                    });
                });
            }

            // initiate default icons
            Refresh(0);
        }

        void Paginate(bool slideLeft, Action callback)
        {
            StartPersistentCoroutine(PaginateCoroutine(slideLeft, callback));
        }

        /// <summary>
        /// Slides run one at a time. A later one waits frame by frame until the running one clears
        /// isPaginating, so fast clicks step through one at a time.
        /// </summary>
        IEnumerator PaginateCoroutine(bool slideLeft, Action callback)
        {
            // wait for a running pagination to finish
            while (isPaginating) {
                yield return null;
            }
            isPaginating = true;

            // set negative for left, positive for right
            int direction = (slideLeft ? -1 : 1);

            // determined paginator goal
            Vector3 originalPosition = guiElements.paginatorRoot.position;
            // The slide distance is the gap between the first two icon views, so the carousel
            // needs at least two.
            float paginationSlideDistance = Vector3.Distance(guiElements.iconViews[0].transform.position, guiElements.iconViews[1].transform.position);
            // The strip moves against direction. Sliding left (direction -1) moves it one icon gap
            // along its own right axis, which brings the icon on the left toward the middle when
            // the views are laid out along that axis.
            Vector3 goalPosition = originalPosition + (guiElements.paginatorRoot.right * paginationSlideDistance * -direction);

            // iterate paginator goal position towards goal
            float startTime = Time.time;
            float endTime = startTime + PAGINATE_MOVE_TIME;
            while (Time.time < endTime) {
                // lerp grows from 0 toward 1 over PAGINATE_MOVE_TIME; for example, 0.25 seconds in
                // it is 0.5, halfway.
                float lerp = (Time.time - startTime) / (PAGINATE_MOVE_TIME);
                guiElements.paginatorRoot.position = Vector3.Lerp(originalPosition, goalPosition, lerp);
                yield return null;
            }
            // The icons shift by one before the strip snaps back one frame later, so the view
            // looks unchanged while the strip returns to rest.
            Refresh(currentIndex + direction);

            // pause one frame
            yield return null;

            // reset paginator position
            guiElements.paginatorRoot.position = originalPosition;

            isPaginating = false;
            // The flag is cleared before the callback, so a slide started from it does not wait on
            // this one.
            callback();
        }

        /// <summary>
        /// Uses the first ID whose values match. An unknown ID falls back to index 0 and is logged.
        /// </summary>
        public void ApplyCustomizationToMenu(LivatarCustomizationID customizationID)
        {
            int index = 0;
            bool foundIndex = false;
            for (int i = 0; i < ids.Length; i++) {
                if (ids[i].ValueEquals(customizationID)) {
                    index = i;
                    foundIndex = true;
                    break;
                }
            }

            Refresh(index);
            if (!foundIndex) {
                Debug.LogError("Could not find ID " + customizationID.selectionID + " in ids. Defaulting to 0.");
            }
        }

        public LivatarCustomizationID Randomize()
        {
            // Integer Random.Range excludes ids.Length, so the index is always in range.
            int index = UnityEngine.Random.Range(0, ids.Length);
            Refresh(index);
            return ids[index];
        }

        public void ApplyColorToIcons(Color newColor)
        {
            foreach (RawImage icon in guiElements.iconViews)
            {
                icon.color = newColor;
            }
        }

        /// <summary>
        /// The modulo wraps a step of one past either end: with 7 ids, -1 becomes 6 and 7 becomes
        /// 0.
        /// </summary>
        void Refresh(int setIndex)
        {
            int idsCount = ids.Length;
            int newIndex = (setIndex + idsCount) % idsCount;
            this.currentIndex = newIndex;

            if (guiElements != null) {
                for (int i = 0, max = guiElements.iconViews.Length; i < max; i++)
                {
                    // Slot i shows the selection i-2 places from the current one, so slot 2 is the
                    // current pick. With 7 ids, index 0 and five slots, the slots show 5, 6, 0, 1
                    // and 2.
                    int imageIndex = newIndex - 2 + i;
                    imageIndex = (imageIndex + idsCount) % idsCount;

                    RawImage display = guiElements.iconViews[i];
                    StartPersistentCoroutine(ApplyImageCoroutine(imageIndex, display, newIndex));
                }
            }
        }

        /// <summary>
        /// Waits frame by frame for the texture at index, then assigns it.
        /// </summary>
        IEnumerator ApplyImageCoroutine(int index, RawImage display, int indexWhenStarted)
        {
            while (loadedImages[index] == null)
            {
                yield return null;
            }

            // if we havent changed the index since starting
            // this could happen if the user clicked left/right very fast
            if (indexWhenStarted == currentIndex) {
                display.texture = loadedImages[index];
            }
        }

        IEnumerator LoadImageCoroutine(int index, WWW loader)
        {
            if (loader == null) {
                loadedImages[index] = nullSymbol;
                yield break;
            }
            while (!loader.isDone)
            {
                yield return null;
            }
            loadedImages[index] = loader.texture;
            loader.Dispose();
        }

        /// <summary>
        /// Left and right swipes page the same way as the arrows and report through the callback
        /// saved in Init; other directions are ignored.
        /// </summary>
        public void OnSwipe(VrEventData eventData)
        {
            if (eventData.SwipeDirection == SwipeDirection.Left)
            {
                Paginate(true, () => {
                    swipeCallback(this.ids[currentIndex]);
                });
            }
            else if (eventData.SwipeDirection == SwipeDirection.Right)
            {
                Paginate(false, () => {
                    swipeCallback(this.ids[currentIndex]);
                });
            }
        }
    }
}
