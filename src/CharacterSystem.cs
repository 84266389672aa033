/*
 * A scene singleton filled in Awake. Each prefab is instantiated once under CharactersParent,
 * hidden, and stored in CharacterPool by prefab name, which is how the later calls find
 * characters. FadeInCharacterWithStateAt resets the alpha, then places, shows and renders the
 * character before the tween starts. FadeOutCharacter returns a task that finishes only after the
 * fade ends and the object is hidden.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Makes one hidden character object per prefab, found by the prefab's name, and fades them in and out.
/// Each character carries a RectTransform, a CanvasGroup and a PartialSpriteManager.
/// </summary>
public class CharacterSystem : MonoBehaviour
{
    public static CharacterSystem instance;

    [SerializeField] private List<GameObject> CharacterPrefabs = new List<GameObject>();
    [SerializeField] private Transform CharactersParent;

    public Dictionary<string, GameObject> CharacterPool { get; } = new Dictionary<string, GameObject>();

    public void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
            // Without this return, a duplicate would instantiate a second set of characters.
            return;
        }

        foreach (var prefab in CharacterPrefabs)
        {
            var character = Instantiate(prefab, CharactersParent);
            character.name = prefab.name;
            character.SetActive(false);
            // This assigns by indexer, so with two prefabs of one name only the later instance
            // stays in the pool, and the earlier one stays hidden in the hierarchy.
            CharacterPool[prefab.name] = character;
        }
    }

    public void FadeInCharacterWithStateAt(string name, string state, float x, float y, float duration)
    {
        if (!CharacterPool.TryGetValue(name, out var character))
        {
            Debug.LogError("Character " + name + " was not found.");
            return;
        }

        var canvasGroup = character.GetComponent<CanvasGroup>();
        // Alpha is zeroed before activation so the character appears fully transparent and then
        // fades up.
        canvasGroup.alpha = 0;
        character.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
        character.SetActive(true);

        var sprite = character.GetComponent<PartialSpriteManager>();
        sprite.RenderPreview(sprite.SpriteObject.GetState(state).ActiveSpriteKeys);
        canvasGroup.DOFade(1, duration);
    }

    public Task FadeOutCharacter(string name, float duration)
    {
        if (!CharacterPool.TryGetValue(name, out var character))
        {
            Debug.LogError("Character " + name + " was not found.");
            return Task.CompletedTask;
        }

        // An unknown name returns an already finished task, so awaiting callers never hang on it.
        var done = new TaskCompletionSource<bool>();
        character.GetComponent<CanvasGroup>().DOFade(0, duration).OnComplete(() =>
        {
            character.SetActive(false);
            done.SetResult(true);
        });
        return done.Task;
    }
}
