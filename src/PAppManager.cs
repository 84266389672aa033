using UnityEngine;

/// <summary>
/// Contains only empty Unity callbacks, so it does nothing at runtime.
/// </summary>
public class PAppManager : MonoBehaviour
{
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
