using System.Numerics;

using UnityEngine;

/// <summary>
/// Has no behaviour of its own.
/// </summary>
public class DatabaseManager : MonoBehaviour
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
