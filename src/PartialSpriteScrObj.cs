using System;
using System.Collections.Generic;
using System.Linq;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;

[CreateAssetMenu(fileName = "PartialSpriteScrObj", menuName = "Scriptable Objects/PartialSpriteScrObj")]
public class PartialSpriteScrObj : ScriptableObject
{
    // referenced from editor
    [SerializeField] private InUnitySpritePartsSource SpritePartsSource;

    // object components
    [SerializeField] private List<PartialSpriteState> AllStates = new List<PartialSpriteState>();
    private Dictionary<string, PartialSpriteState> States;

    // properties
    public ISpritePartsSource PartsSource => SpritePartsSource;
    
    /// <summary>
    /// Initializes states.
    /// </summary>
    private void OnEnable()
    {
        RebuildDictionary(); // ensure dictionary exists when enabling (safe after reloads)
    }

    /// <summary>
    /// Initializes states.
    /// </summary>
    private void Awake()
    {
        RebuildDictionary(); // ensure dictionary exists at play
    }

    /// <summary>
    /// Re-enumerates states in the dictionary.
    /// </summary>
    [ContextMenu("Force Rebuild Dictionary")]
    public void ReEnumerateParts()
    {
        RebuildDictionary(true);

        Debug.Log($"Rebuilt dictionary from AllStates. Number of states: {States.Count}");
#if UNITY_EDITOR
        EditorUtility.SetDirty(this);
        AssetDatabase.SaveAssets();
#endif
    }

    /// <summary>
    /// Rebuilds or enumerates states as a Dictionary<string, PartialSpriteState>
    /// </summary>
    public void RebuildDictionary(bool force = false)
    {
        // Without force, the dictionary is rebuilt only when it is missing or empty; force
        // rebuilds even when AllStates is null. A state without a name is left out, and of states
        // that share a name the first one is kept, as TryAddState keeps an existing one.
        if ((AllStates != null && (States == null || States.Count == 0)) || force)
            States = AllStates.Where(x => x.StateName != null).DistinctBy(x => x.StateName).ToDictionary(x => x.StateName, x => x);
    }

    /// <summary>
    /// Get an IEnumerable of the states saved in this object.
    /// </summary>
    public IEnumerable<PartialSpriteState> GetAllStates()
    {
        return AllStates;
    }

    /// <summary>
    /// Get the Dictionary keys for the states saved in this object.
    /// </summary>
    public ICollection<string> GetAllkeys()
    {
        if (States == null) RebuildDictionary(true);
        return States.Keys;
    }

    /// <summary>
    /// Check if a sprite state is enumerated in this object.
    /// </summary>
    public bool HasState(string stateName)
    {
        // States must already be built; unlike GetState, this method does not rebuild first.
        return States.ContainsKey(stateName);
    }

    /// <summary>
    /// Get a PartialSpriteState from this object's states Dictionary
    /// </summary>
    public PartialSpriteState GetState(string stateName)
    {
        if (States == null) RebuildDictionary(true);
        return States[stateName];
    }

    /// <summary>
    /// "Explodes" the specified image's active elements
    /// </summary>
    /// <param name="stateName">Sprite State that should be checked for</param>
    /// <returns>IEnumerable of the parts, as specified by the states PartsSource.</returns>
    public IEnumerable<SpritePartBase> GetPartsForState(string stateName)
    {
        // This runs on the first MoveNext, not at the call, and an unknown name throws at that
        // point.
        var state = States[stateName];

        foreach (var key in state.ActiveSpriteKeys)
            yield return PartsSource.GetPart(key);
    }

    /// <summary>
    /// Adds or updates a State with the supplied keys
    /// </summary>
    /// <param name="StateName">State name</param>
    /// <param name="StateKeys">State elements keys</param>
    public bool AddOrUpdateState(string StateName, params string[] StateKeys)
    {
        // A missing name goes to TryAddState; an existing one is updated in place in both
        // collections.
        if (!States.ContainsKey(StateName))
            return TryAddState(StateName, StateKeys);

        // AllStates and States hold the same instance, so this assignment and the one below set
        // the same object.
        AllStates.Where(x => x.StateName == StateName)
            .First()
            .ActiveSpriteKeys = StateKeys;

        States[StateName].ActiveSpriteKeys = StateKeys;

        return true;
    }

    /// <summary>
    /// Tries to add the state. Will not overwrite an already-existing state.
    /// </summary>
    public bool TryAddState(PartialSpriteState state)
    {
        // An existing name leaves both collections unchanged and returns false.
        if (!States.ContainsKey(state.StateName))
        {
            AllStates.Add(state);
            States.Add(state.StateName, state);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tries to add the state. Will not overwrite an already-existing state.
    /// </summary>
    /// <param name="stateName">State name</param>
    /// <param name="stateKeys">State elements keys</param>
    public bool TryAddState(string stateName, params string[] stateKeys)
    {
        return TryAddState(new PartialSpriteState
        {
            StateName = stateName,
            ActiveSpriteKeys = stateKeys
        });
    }
}

[Serializable]
public class PartialSpriteState
{
    public string StateName;
    public string[] ActiveSpriteKeys;
}
