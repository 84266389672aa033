using UnityEngine;

/// <summary>
/// Both callbacks are empty, so this component does nothing on load.
/// </summary>
public class GameLoader : MonoBehaviour
{
    private void Awake()
    {

    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }
}
