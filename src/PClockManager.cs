/*
 * Shows a time of day, stored as seconds since midnight, as HH:mm on both the top bar and the lock
 * screen. The setter and inspector edits both redraw both labels.
 */
using TMPro;
using UnityEngine;

public class PClockManager : MonoBehaviour
{
    private const int HOURS_IN_DAY = 24;
    private const int MINUTES_IN_HOUR = 60;
    private const int SECONDS_IN_MINUTE = 60;
    private const int SECONDS_IN_HOUR = 3600;  // 60 * 60
    private const int SECONDS_IN_DAY = 86400;

    [SerializeField] private GameObject TopClockRoot;
    [SerializeField] private TextMeshProUGUI TopClockText;
    [SerializeField] private GameObject LockScreenClockRoot;
    [SerializeField] private TextMeshProUGUI LockScreenClockText;
    [SerializeField] [Range(0f, SECONDS_IN_DAY - 1)] private int m_CurrentTimeInSeconds;

    public int CurrentTimeInSeconds
    {
        get { return m_CurrentTimeInSeconds; }
        set
        {
            if (m_CurrentTimeInSeconds != value)
            {
                // Wraps values past one day; for example, 90000 becomes 3600, which shows as
                // 01:00.
                m_CurrentTimeInSeconds = value % SECONDS_IN_DAY;
                UpdateClockUI(m_CurrentTimeInSeconds);
            }
        }
    }

    void OnValidate()
    {
        UpdateClockUI(m_CurrentTimeInSeconds);
    }

    private void UpdateClockUI(int timeInSeconds)
    {
        var hours = timeInSeconds / SECONDS_IN_HOUR;
        // Whole hours come first, then the remaining minutes; seconds are dropped. For example,
        // 45296 gives 12 hours and 34 minutes, shown as 12:34.
        var minutes = timeInSeconds % SECONDS_IN_HOUR / SECONDS_IN_MINUTE;

        TopClockText.text = $"{hours:00}:{minutes:00}";
        LockScreenClockText.text = $"{hours:00}:{minutes:00}";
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
