/*
 * Text is revealed by raising maxVisibleCharacters while the full string already sits in the
 * component. Build and Append stop any running reveal and restart it from 0 or from the previous
 * length. The coroutine runs on the TMP_Text's own MonoBehaviour and adds characters each frame
 * until the count reaches the length. isBuilding is true only while that coroutine runs.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Reveals text on a TMP_Text a few characters a frame, faster once hurried, all at once on ForceComplete.
/// </summary>
public class TextArchitect
{
    public enum BuildMethod
    {
        instant,
        typewriter
    }

    public BuildMethod buildMethod = BuildMethod.typewriter;
    public int charactersPerFrame = 1;
    public int hurryMultiplier = 5;
    public bool hurryUp = false;

    private readonly TMP_Text tmpro;
    private Coroutine buildProcess;

    public bool isBuilding { get; private set; }

    public TextArchitect(TMP_Text tmpro)
    {
        this.tmpro = tmpro;
    }

    public void Build(string text)
    {
        Stop();
        tmpro.text = text;
        Start(0);
    }

    public void Append(string text)
    {
        Stop();
        // This uses the old text's full length, not its visible count, so an unfinished reveal
        // jumps to the end of the old text. Example: with 10 old characters, the 5 appended ones
        // type in from 10.
        int shown = tmpro.text.Length;
        tmpro.text += text;
        Start(shown);
    }

    public void ForceComplete()
    {
        Stop();
        tmpro.maxVisibleCharacters = tmpro.text.Length;
    }

    private void Start(int shown)
    {
        // Hurrying is cleared on every new reveal, so it applies only to the current text.
        hurryUp = false;
        tmpro.maxVisibleCharacters = shown;
        if (buildMethod == BuildMethod.instant)
        {
            tmpro.maxVisibleCharacters = tmpro.text.Length;
            return;
        }
        // Set before the coroutine starts, since a short text is revealed within StartCoroutine itself.
        isBuilding = true;
        buildProcess = tmpro.StartCoroutine(Typewriter());
    }

    private void Stop()
    {
        if (buildProcess != null) tmpro.StopCoroutine(buildProcess);
        buildProcess = null;
        isBuilding = false;
    }

    private IEnumerator Typewriter()
    {
        while (tmpro.maxVisibleCharacters < tmpro.text.Length)
        {
            // Example: charactersPerFrame 1 and hurryMultiplier 5 give 5 characters per hurried
            // frame.
            tmpro.maxVisibleCharacters += hurryUp ? charactersPerFrame * hurryMultiplier : charactersPerFrame;
            yield return null;
        }
        // This clamps any overshoot from a multi-character step back to the text length.
        tmpro.maxVisibleCharacters = tmpro.text.Length;
        isBuilding = false;
    }
}
