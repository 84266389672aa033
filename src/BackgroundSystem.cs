/*
 * A scene singleton. Awake keeps the first instance in the static field and destroys any later
 * copy's object. SetBackground checks the name first and then the state, so a bad request logs an
 * error and leaves the active backgrounds unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one background at a time: the one whose partial sprite object has the given name, drawn in the given state.
/// </summary>
public class BackgroundSystem : MonoBehaviour
{
    public static BackgroundSystem instance;

    [SerializeField] private List<PartialSpriteManager> Backgrounds = new List<PartialSpriteManager>();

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

    public void SetBackground(string name, string state)
    {
        // Find returns the first match, so if two backgrounds share a name, the earlier list entry
        // is used.
        var background = Backgrounds.Find(x => x.SpriteObject.name == name);
        if (background == null)
        {
            Debug.LogError("Background " + name + " was not found.");
            return;
        }
        if (!background.SpriteObject.GetAllkeys().Contains(state))
        {
            Debug.LogError("Background state " + state + " of " + name + " was not found.");
            return;
        }

        foreach (var other in Backgrounds)
        {
            other.gameObject.SetActive(other == background);
        }
        background.RenderPreview(background.SpriteObject.GetState(state).ActiveSpriteKeys);
    }
}
