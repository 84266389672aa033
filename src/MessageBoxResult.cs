/// <summary>
/// The button a message box was closed with.
/// </summary>
public enum MessageBoxResult
{
    OK,
    Cancel
}
