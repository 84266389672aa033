/// <summary>
/// The type of GameManager.ApiManager; nothing in the game sets or calls it yet.
/// </summary>
public class APIMan
{
}
