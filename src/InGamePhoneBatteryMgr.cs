/*
 * Shows a battery level from 0 to 1 on a slider and colours the fill in three bands. The level
 * setter and inspector edits (OnValidate) both call the same update.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGamePhoneBatteryMgr : MonoBehaviour
{
    /// <summary>
    /// Color expects values from 0 to 1, so the 0 to 255 components are divided by 255.
    /// </summary>
    [SerializeField] private Color BatteryHighColor = new Color(113 / 255f, 161 / 255f, 85 / 255f);
    [SerializeField] private Color BatteryLowColor = new Color(224 / 255f, 153 / 255f, 61 / 255f);
    [SerializeField] private Color BatteryVeryLowColor = new Color(191 / 255f, 63 / 255f, 62 / 255f);

    [SerializeField] private Slider BatterySlider;
    [SerializeField] private Image BatteryFillImage;
    [SerializeField] [Range(0f, 1f)] private float m_BatteryLevel;

    public float BatteryLevel
    {
        get { return m_BatteryLevel; }
        set
        {
            // Only a real change triggers the update, so setting the same level again does
            // nothing.
            if (m_BatteryLevel != value)
            {
                m_BatteryLevel = value;
                UpdateBatteryMaterial(m_BatteryLevel);
            }
        }
    }

    void OnValidate()
    {
        UpdateBatteryMaterial(m_BatteryLevel);
    }

    private void UpdateBatteryMaterial(float level)
    {
        BatterySlider.value = level;
        // The level is compared as a percentage: 0.5 gives 50 and the high colour, 0.2 gives 20
        // and the low colour, and 0.1 gives 10 and the very low colour.
        if (level * 100f > 26)
        {
            BatteryFillImage.color = BatteryHighColor;
        }
        else if (level * 100f > 16)
        {
            BatteryFillImage.color = BatteryLowColor;

        }
        else
        {
            BatteryFillImage.color = BatteryVeryLowColor;
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
