/*
 * Keeps one DialogueSystem as the global instance holding a DialogueContainer; any later copy
 * destroys its own whole GameObject in Awake.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DialogueSystem : MonoBehaviour
{
    public static DialogueSystem instance;

    public DialogueContainer dialogueContainer = new DialogueContainer();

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

    void Start()
    {

    }

    void Update()
    {

    }
}
