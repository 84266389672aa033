using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The dialogue box: its root and name plate (each with a CanvasGroup) and the two texts.
/// </summary>
[Serializable]
public class DialogueContainer
{
    public GameObject root;
    public GameObject nameRoot;
    public TMP_Text nameText;
    public TMP_Text dialogueText;
}
