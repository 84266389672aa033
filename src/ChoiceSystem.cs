using System;
using UnityEngine;

/// <summary>
/// The choice menu: its root, the parent of its buttons and the button prefab.
/// </summary>
[Serializable]
public class ChoiceMenuContainer
{
    public GameObject root;
    public GameObject buttonsParent;
    public GameObject buttonPrefab;
}

public class ChoiceSystem : MonoBehaviour
{
    public static ChoiceSystem instance;

    public ChoiceMenuContainer choiceMenuContainer = new ChoiceMenuContainer();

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
