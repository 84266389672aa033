/*
 * On Start, runs a coroutine that logs every string FileManager.ReadTextAsset returns for the
 * assigned TextAsset, then ends after one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFiles : MonoBehaviour
{
    [SerializeField]
    TextAsset fileName;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Run());

    }

    IEnumerator Run()
    {
        foreach (string str in FileManager.ReadTextAsset(fileName, true))
        {
            Debug.Log(str);
        }
        yield return null;
    }
}
