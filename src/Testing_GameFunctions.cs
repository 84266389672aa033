/*
 * Declares a component whose Awake, Start and Update methods are all empty.
 */
using UnityEngine;

public class Testing_GameFunctions : MonoBehaviour
{
    void Awake()
    {

    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {


    }
}
