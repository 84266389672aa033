/*
 * Exposes the main canvas through a static instance, and Awake destroys a second copy's object.
 */
using UnityEngine;

public class CanvasSystem : MonoBehaviour
{
    public static CanvasSystem instance;

    public Canvas MainCanvas;

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }
}
