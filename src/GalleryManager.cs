using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds one Image child per sprite under the content root and fades the gallery in and out.
/// </summary>
public class GalleryManager : MonoBehaviour
{
    [SerializeField]
    private GameObject galleryRootGameObject;
    [SerializeField]
    private GameObject galleryContentRootGameObject;

    [SerializeField]
    private Button GalleryCloseBtn;
    [SerializeField]
    private List<Sprite> Images;
    [SerializeField]
    private List<GameObject> ImageObjects;

    /// <summary>
    /// Runs in the editor whenever the inspector changes, so the children are rebuilt while
    /// editing.
    /// </summary>
    private void OnValidate()
    {
        EnumerateItems();
    }


    void EnumerateItems()
    {
        if (galleryContentRootGameObject == null) return;


        // The children are rebuilt only when the counts differ; swapping a sprite without changing
        // the count leaves the old images in place.
        if (Images.Count != ImageObjects.Count)
        {
            for (int i = 0; i < ImageObjects.Count; i++)
            {
                // Destroy is refused in edit mode, where OnValidate rebuilds the children.
                if (Application.isPlaying)
                {
                    Destroy(ImageObjects[i]);
                }
                else
                {
                    DestroyImmediate(ImageObjects[i]);
                }
            }
            ImageObjects.Clear();


            for (int i = 0; i < Images.Count; i++)
            {
                // Create a new GameObject with the required components
                GameObject imageObject = new GameObject(string.Format("Image_{0}", i), typeof(RectTransform), typeof(Image));

                // Set the parent to galleryContentRootGameObject
                imageObject.transform.SetParent(galleryContentRootGameObject.transform, false);

                // Assign the sprite to the Image component
                var imgComponent = imageObject.GetComponent<Image>();
                imgComponent.sprite = Images[i];
                imgComponent.preserveAspect = true;
                ImageObjects.Add(imageObject);
            }
        }
        
    }

    private void Awake()
    {
        this.GalleryCloseBtn.onClick.AddListener(() =>
        {
            CloseGallery();
        }
        );
    }



    public void OpenGallery()
    {
        // Initialize the CanvasGroup alpha to 0 for a fade-in effect
        CanvasGroup rootCanvas = this.galleryRootGameObject.GetComponent<CanvasGroup>();
        rootCanvas.alpha = 0;
        this.galleryRootGameObject.SetActive(true);
        rootCanvas.DOFade(1, 0.5f);
    }
    public void CloseGallery()
    {
        CanvasGroup rootCanvas = this.galleryRootGameObject.GetComponent<CanvasGroup>();
        // The root is deactivated only after the 0.5 s fade ends, so the close plays out visibly.
        rootCanvas.DOFade(0, 0.5f).OnComplete(() => { galleryRootGameObject.SetActive(false); });


    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
