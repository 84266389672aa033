using UnityEngine;
using UnityEngine.UI;

public class PPageDotPrefabMgr : MonoBehaviour
{
    // this one will actually change. the alternative is to use material instead. WHICH IS SO MUCH WORK
    [SerializeField] private bool m_isBigDot = false;
    [SerializeField] private Sprite SmallDotSprite;
    [SerializeField] private Sprite BigDotSprite;
    [SerializeField] private Image Img;

    void OnValidate()
    {
        UpdateSprite(m_isBigDot);
    }

    public bool IsBigDot
    {
        get { return m_isBigDot; }
        set
        {
            // Setting the same value again does not touch the Image.
            if (m_isBigDot != value)
            {
                m_isBigDot = value;
                UpdateSprite(m_isBigDot);
            }
        }
    }

    private void UpdateSprite(bool isBig)
    {
        // Swaps the sprite rather than the material, so the big and small dots need separate
        // sprites.
        Img.sprite = (isBig) ? BigDotSprite : SmallDotSprite;
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
