/*
 * Shows a signal-strength icon from 0 to 4 bars, switching between a bars view and a no-signal
 * view. The SignalStrength setter redraws only when the value changes, and OnValidate redraws
 * after inspector edits.
 */
#nullable enable
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class SignalIcon
{
    public Sprite OneBarImg;
    public Sprite TwoBarsImg;
    public Sprite ThreeBarsImg;
    public Sprite FullBarsImg;
}

public class PSignalManager : MonoBehaviour
{
    #nullable disable
    [SerializeField] private SignalIcon signalIconTextures;

    [SerializeField] private Image signalImageHolder;
    [SerializeField] private GameObject noSignalRoot;

    [SerializeField] private GameObject SignalRoot;

    #nullable enable
    /// <summary>
    /// Range limits only the inspector. The setter accepts any int.
    /// </summary>
    [SerializeField][Range(0,4)]private int m_signalStrength = 4;
    public int SignalStrength
    {
        get => m_signalStrength;
        set
        {
            if (m_signalStrength != value)
            {
                m_signalStrength = value;
                UpdateSignalImage(m_signalStrength);
            }
        }
    }


    void OnValidate()
    {
        UpdateSignalImage(m_signalStrength);
    }

    void UpdateSignalImage(int Signal)
    {
        SignalRoot.SetActive(Signal != 0);
        // This reads the bars view right after setting it, so the no-signal view is always its
        // opposite.
        noSignalRoot.SetActive(!SignalRoot.activeSelf);

        // Values outside 1 to 4 fall back to full bars. For 0 the sprite is still set, but its
        // root is hidden.
        signalImageHolder.sprite = Signal switch
        {
            1 => signalIconTextures.OneBarImg,
            2 => signalIconTextures.TwoBarsImg,
            3 => signalIconTextures.ThreeBarsImg,
            4 => signalIconTextures.FullBarsImg,
            _ => signalIconTextures.FullBarsImg
        };
    }

    void Start()
    {
        
    }


    void Update()
    {
        
    }
}
