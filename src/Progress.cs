/// <summary>
/// A snapshot of the start-up screen's progress, passed through LoadingSceneController.OnProgress.
/// </summary>
public struct Progress
{
    public float Percent01;
    public long DownloadedBytes;
    public long TotalBytes;
    public string Details;
    public string Phase;
    public string LargeTitleText;
}
