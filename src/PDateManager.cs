/*
 * Shows a date, stored as hours since the Unix epoch in UTC, as weekday, day and short month. The
 * setter and inspector edits both redraw the label.
 */
using System;
using TMPro;
using UnityEngine;

public class PDateManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI DateText;
    [SerializeField] [Range(0, 7.038953e+07f)] private long m_TimeInHours = 291323;

    public long TimeInHours
    {
        get { return m_TimeInHours; }
        set
        {
            if (m_TimeInHours != value)
            {
                m_TimeInHours = value;
                UpdateDateText(m_TimeInHours);
            }
        }
    }

    void OnValidate()
    {
        UpdateDateText(m_TimeInHours);
    }

    private void UpdateDateText(long Hours)
    {
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Add the time in hours to the epoch
        DateTime date = epoch.AddHours(Hours).ToUniversalTime();

        DateText.text = date.ToString("ddd dd MMM");
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
