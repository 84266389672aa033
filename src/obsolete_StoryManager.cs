/*
 * Declares a component whose Start, Update and NextAction methods are all empty.
 */
using UnityEngine;

public class obsolete_StoryManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void NextAction(bool increment = true)
    {
    }
}
