/*
 * Makes a TMP text flicker by repeatedly jittering and recoloring its glyph quads and by swapping
 * letters for look-alike symbols. Start saves the current text in originalText and starts an
 * endless coroutine. Each cycle calls ApplyGlitchEffect ten times, one glitchInterval apart, then
 * ReplaceChars once. ApplyGlitchEffect edits only the mesh, so each call starts from a freshly
 * rebuilt mesh. ReplaceChars rewrites originalText itself, so swapped characters persist and later
 * cycles work on the already altered string. ReplaceWithSimilarChar maps letters to symbols and
 * symbols back to letters, so the text drifts away from readable forms and back again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class TextGlitchScript : MonoBehaviour
{
    /// <summary>
    /// Fetched from the same GameObject in Awake; if there is none, Start logs an error and skips
    /// the effect.
    /// </summary>
    TMP_Text textComponent;
    public float glitchInterval = 0.05f;
    public float jitterAmount = 5f;

    // Array of glitch colors
    public Color[] glitchColors;

    string originalText;
    /// <summary>
    /// Nothing here ever sets this false, so the coroutine loops until the object is deactivated or
    /// destroyed.
    /// </summary>
    bool isGlitching = true;

    void Awake()
    {
        textComponent = GetComponent<TMP_Text>();
    }

    private void Start()
    {
        // Overwrites whatever was set in the Inspector. Black appears twice, so each glyph picks
        // it with a chance of 2 in 5.
        glitchColors = new[] {Color.red, Color.black, Color.white, Color.gray, Color.black};

        if (textComponent == null)
        {
            Debug.LogError("Please assign a TMP_Text component to the script.");
            return;
        }


        // Snapshot of the starting text; ReplaceChars indexes into it and keeps its changes.
        originalText = textComponent.text;
        StartCoroutine(GlitchEffectCoroutine());
    }

    // Glitch effect coroutine
    IEnumerator GlitchEffectCoroutine()
    {
        // With the default 0.05 s interval, a cycle is ten jitter steps (about 0.5 s), one
        // character pass, the end of a frame and one more 0.05 s wait.
        while (isGlitching)
        {
            // Apply glitch effect

            for (int i = 0; i < 10; i++)
            {
                ApplyGlitchEffect();
                yield return new WaitForSeconds(glitchInterval);
            }

            ReplaceChars();
            yield return new WaitForEndOfFrame();

            // Wait before next glitch
            yield return new WaitForSeconds(glitchInterval);
        }
    }

    /// <summary>
    /// Walks each character TMP counts, maps the character at its index in originalText, which
    /// steps over rich-text tags, through ReplaceWithSimilarChar and stores the result back.
    /// Assigning the text and forcing a mesh rebuild after each character also clears any jitter
    /// and colors left by ApplyGlitchEffect.
    /// </summary>
    void ReplaceChars()
    {
        var info = textComponent.textInfo;

        for (int i = 0; i < info.characterCount; i++)
        {
            var index = info.characterInfo[i].index;
            var c = originalText[index];
            var newChar = ReplaceWithSimilarChar(c);
            originalText = ReplaceCharInString(originalText, index, newChar);
            textComponent.text = originalText;
            textComponent.ForceMeshUpdate();

        }
    }

    /// <summary>
    /// Rebuilds the mesh first so vertices and colors start from the text's resting layout; offsets
    /// therefore never build up across calls, and each step shows a fresh random displacement.
    /// </summary>
    void ApplyGlitchEffect()
    {
        var info = textComponent.textInfo;
        textComponent.ForceMeshUpdate();

        for (int i = 0; i < info.characterCount; i++)
        {
            // Each visible glyph is a quad of four vertices starting at vertexIndex. Each corner
            // gets its own x and y offset in [-jitterAmount, jitterAmount], up to 5 units with the
            // default, so glyphs skew as well as shift.
            var charInfo = info.characterInfo[i];

            // Invisible characters such as spaces have no quad to move.
            if (!charInfo.isVisible)
                continue;

            // A glyph from a fallback font lies in that font's sub-mesh. These arrays are edited in
            // place and then handed to the meshes at the end of the method.
            var vertices = info.meshInfo[charInfo.materialReferenceIndex].vertices;
            var colours = info.meshInfo[charInfo.materialReferenceIndex].colors32;

            // Randomly jitter the letters
            for (int j = 0; j < 4; j++)
                vertices[charInfo.vertexIndex + j] += new Vector3(Random.Range(-jitterAmount, jitterAmount), Random.Range(-jitterAmount, jitterAmount), 0);

            // Randomly color the letters
            var randomColor = glitchColors[Random.Range(0, glitchColors.Length)];

            // All four corners get the same color, so each glyph is one flat color.
            for (int j = 0; j < 4; j++)
                colours[charInfo.vertexIndex + j] = randomColor;
        }

        // Update the meshes, and push each to its renderer so the change shows without another
        // text rebuild.
        for (int i = 0; i < info.meshInfo.Length; i++)
        {
            info.meshInfo[i].mesh.vertices = info.meshInfo[i].vertices;
            info.meshInfo[i].mesh.colors32 = info.meshInfo[i].colors32;
            textComponent.UpdateGeometry(info.meshInfo[i].mesh, i);
        }
    }

    /// <summary>
    /// Returns one character in three steps: a random case flip, then with a chance of 0.99 the
    /// full table that turns letters into look-alikes and look-alikes back into letters, otherwise
    /// a table that only turns look-alikes back. Example: 'a' is not uppercase, so a roll above 0.3
    /// makes it 'A', which maps to '4' or '@'. On a later pass '4' passes the case step unchanged
    /// and maps back to 'A'.
    /// </summary>
    private char ReplaceWithSimilarChar(char c)
    {
        // Check if the current character is uppercase or lowercase
        bool isUpperCase = char.IsUpper(c);

        // Uppercase letters are lowered with a chance of 0.4 and everything else is raised with a
        // chance of 0.7, so mixed-case text leans toward capitals. The flip also applies to
        // look-alikes from cased scripts; for example, 'ж' can become 'Ж' and then map to 'X'.
        if (isUpperCase)
        {
            if (UnityEngine.Random.value > 0.6f)
                c = char.ToLower(c);
        }
        else
        {
            if (UnityEngine.Random.value > 0.3f)
                c = char.ToUpper(c);
        }

        // Random.value lies in [0, 1], so this branch runs about 99 times in 100.
        if (UnityEngine.Random.value > 0.01f)
        {
            switch (c)
            {
                // Each letter case picks one of two look-alikes with equal odds.
                case 'A':
                    return UnityEngine.Random.value > .5f ? '4' : '@';
                case 'a':
                    return UnityEngine.Random.value > .5f ? '@' : '∆';
                case 'O':
                    return UnityEngine.Random.value > .5f ? '0' : 'Ø';
                case 'o':
                    return UnityEngine.Random.value > .5f ? 'Ø' : '¤';
                case 'E':
                    return UnityEngine.Random.value > .5f ? '3' : '€';
                case 'e':
                    return UnityEngine.Random.value > .5f ? '€' : '£';
                case 'I':
                    return UnityEngine.Random.value > .5f ? '1' : '!';
                // '|' maps back to 'l', not 'i', so an 'i' can come back as an 'l'.
                case 'i':
                    return UnityEngine.Random.value > .5f ? '!' : '|';
                case 'S':
                    return UnityEngine.Random.value > .5f ? '5' : '$';
                case 's':
                    return UnityEngine.Random.value > .5f ? '$' : '§';
                case 'G':
                    return UnityEngine.Random.value > .5f ? '6' : '&';
                case 'g':
                    return UnityEngine.Random.value > .5f ? '&' : '9';
                case 'B':
                    return UnityEngine.Random.value > .5f ? '8' : 'ß';
                case 'b':
                    return UnityEngine.Random.value > .5f ? 'ß' : '♭';
                // '+' maps back to 'T' in both cases, so a lowercase 't' can come back as a
                // capital.
                case 'T':
                    return UnityEngine.Random.value > .5f ? '7' : '+';
                    case 't':
                    return UnityEngine.Random.value > .5f ? '+' : '†';
                case 'C':
                    return UnityEngine.Random.value > .5f ? '<' : '©';
                case 'c':
                    return UnityEngine.Random.value > .5f ? '©' : '¢';
                case 'D':
                    return UnityEngine.Random.value > .5f ? 'Ð' : '∂';
                case 'd':
                    return UnityEngine.Random.value > .5f ? 'đ' : 'ƌ';
                case 'P':
                    return UnityEngine.Random.value > .5f ? '¶' : '℗';
                case 'p':
                    return UnityEngine.Random.value > .5f ? 'ρ' : 'þ';
                case 'R':
                    return UnityEngine.Random.value > .5f ? 'Я' : '®';
                case 'r':
                    return UnityEngine.Random.value > .5f ? 'я' : 'ɾ';
                // L, U and V each have a single fixed look-alike, with no random pick.
                case 'L':
                    return 'Ł';
                case 'l':
                    return UnityEngine.Random.value > .5f ? 'ł' : '|';
                case 'M':
                    return UnityEngine.Random.value > .5f ? 'ϻ' : '♏';
                case 'm':
                    return UnityEngine.Random.value > .5f ? '๓' : 'м';
                case 'N':
                    return UnityEngine.Random.value > .5f ? 'Ñ' : 'И';
                case 'n':
                    return UnityEngine.Random.value > .5f ? 'ñ' : 'и';
                case 'U':
                    return 'Ǔ';
                case 'u':
                    return UnityEngine.Random.value > .5f ? 'υ' : 'ʊ';
                case 'V':
                    return 'Ѵ';
                case 'v':
                    return UnityEngine.Random.value > .5f ? 'ⱴ' : '√';
                case 'W':
                    return UnityEngine.Random.value > .5f ? '₩' : 'Ш';
                case 'w':
                    return UnityEngine.Random.value > .5f ? 'ѡ' : 'ω';
                case 'X':
                    return UnityEngine.Random.value > .5f ? 'Ж' : '✖';
                case 'x':
                    return UnityEngine.Random.value > .5f ? 'ж' : '×';
                case 'Y':
                    return UnityEngine.Random.value > .5f ? '¥' : 'Ұ';
                case 'y':
                    return UnityEngine.Random.value > .5f ? 'ү' : 'ϓ';
                case 'Z':
                    return UnityEngine.Random.value > .5f ? 'Ƶ' : 'ℤ';
                case 'z':
                    return UnityEngine.Random.value > .5f ? 'ƶ' : 'ʐ';
                // From here on, each look-alike maps back to its plain letter, which lets glitched
                // characters recover on a later pass.
                case 'Ð':
                    return 'D';
                case '∂':
                    return 'D';
                case 'đ':
                    return 'd';
                case 'ƌ':
                    return 'd';
                case '¶':
                    return 'P';
                case '℗':
                    return 'P';
                case 'ρ':
                    return 'p';
                case 'þ':
                    return 'p';
                case 'Я':
                    return 'R';
                case '®':
                    return 'R';
                case 'я':
                    return 'r';
                case 'ɾ':
                    return 'r';
                case 'Ł':
                    return 'L';
                // 'Ↄ', '∪' and '∨' are produced by no case above, so they are restored only when
                // the source text contains them.
                case 'Ↄ':
                    return 'L';
                case 'ł':
                    return 'l';
                case '|':
                    return 'l';
                case 'ϻ':
                    return 'M';
                case '♏':
                    return 'M';
                case '๓':
                    return 'm';
                case 'м':
                    return 'm';
                case 'Ñ':
                    return 'N';
                case 'И':
                    return 'N';
                case 'ñ':
                    return 'n';
                case 'и':
                    return 'n';
                case '∪':
                    return 'U';
                case 'Ǔ':
                    return 'U';
                case 'υ':
                    return 'u';
                case 'ʊ':
                    return 'u';
                case 'Ѵ':
                    return 'V';
                case '∨':
                    return 'V';
                case 'ⱴ':
                    return 'v';
                case '√':
                    return 'v';
                case '₩':
                    return 'W';
                case 'Ш':
                    return 'W';
                case 'ѡ':
                    return 'w';
                case 'ω':
                    return 'w';
                case 'Ж':
                    return 'X';
                case '✖':
                    return 'X';
                case 'ж':
                    return 'x';
                case '×':
                    return 'x';
                case '¥':
                    return 'Y';
                case 'Ұ':
                    return 'Y';
                case 'ү':
                    return 'y';
                case 'ϓ':
                    return 'y';
                case 'Ƶ':
                    return 'Z';
                case 'ℤ':
                    return 'Z';
                case 'ƶ':
                    return 'z';
                case 'ʐ':
                    return 'z';
                // Digits map back to capitals: '4' to 'A', '0' to 'O', and so on.
                case '4':
                    return 'A';
                case '@':
                    return 'a';
                case '0':
                    return 'O';
                case 'Ø':
                    return 'o';
                case '3':
                    return 'E';
                case '€':
                    return 'e';
                case '1':
                    return 'I';
                case '!':
                    return 'i';
                case '5':
                    return 'S';
                case '$':
                    return 's';
                case '6':
                    return 'G';
                case '&':
                    return 'g';
                case '8':
                    return 'B';
                case 'ß':
                    return 'b';
                case '7':
                    return 'T';
                case '+':
                    return 'T';
                case '<':
                    return 'C';
                case '©':
                    return 'c';
                case '∆':
                    return 'a';
                case '¤':
                    return 'o';
                case '£':
                    return 'e';
                case '§':
                    return 's';
                case '9':
                    return 'g';
                case '♭':
                    return 'b';
                case '†':
                    return 't';
                case '¢':
                    return 'c';



                // Any other character, including spaces and unlisted punctuation, comes back with
                // only the case flip applied.
                default:
                    return c;
            }
        }

        // This rare path (about 1 in 100) adds no new look-alikes and only maps existing ones
        // back, so a plain letter stays plain on this pass.
        switch (c)
        {
            case 'Ð':
                return 'D';
            case '∂':
                return 'D';
            case 'đ':
                return 'd';
            case 'ƌ':
                return 'd';
            case '¶':
                return 'P';
            case '℗':
                return 'P';
            case 'ρ':
                return 'p';
            case 'þ':
                return 'p';
            case 'Я':
                return 'R';
            case '®':
                return 'R';
            case 'я':
                return 'r';
            case 'ɾ':
                return 'r';
            case 'Ł':
                return 'L';
            case 'Ↄ':
                return 'L';
            case 'ł':
                return 'l';
            case '|':
                return 'l';
            case 'ϻ':
                return 'M';
            case '♏':
                return 'M';
            case '๓':
                return 'm';
            case 'м':
                return 'm';
            case 'Ñ':
                return 'N';
            case 'И':
                return 'N';
            case 'ñ':
                return 'n';
            case 'и':
                return 'n';
            case '∪':
                return 'U';
            case 'Ǔ':
                return 'U';
            case 'υ':
                return 'u';
            case 'ʊ':
                return 'u';
            case 'Ѵ':
                return 'V';
            case '∨':
                return 'V';
            case 'ⱴ':
                return 'v';
            case '√':
                return 'v';
            case '₩':
                return 'W';
            case 'Ш':
                return 'W';
            case 'ѡ':
                return 'w';
            case 'ω':
                return 'w';
            case 'Ж':
                return 'X';
            case '✖':
                return 'X';
            case 'ж':
                return 'x';
            case '×':
                return 'x';
            case '¥':
                return 'Y';
            case 'Ұ':
                return 'Y';
            case 'ү':
                return 'y';
            case 'ϓ':
                return 'y';
            case 'Ƶ':
                return 'Z';
            case 'ℤ':
                return 'Z';
            case 'ƶ':
                return 'z';
            case 'ʐ':
                return 'z';
            case '4':
                return 'A';
            case '@':
                return 'a';
            case '0':
                return 'O';
            case 'Ø':
                return 'o';
            case '3':
                return 'E';
            case '€':
                return 'e';
            case '1':
                return 'I';
            case '!':
                return 'i';
            case '5':
                return 'S';
            case '$':
                return 's';
            case '6':
                return 'G';
            case '&':
                return 'g';
            case '8':
                return 'B';
            case 'ß':
                return 'b';
            case '7':
                return 'T';
            case '+':
                return 'T';
            case '<':
                return 'C';
            case '©':
                return 'c';
            case '∆':
                return 'a';
            case '¤':
                return 'o';
            case '£':
                return 'e';
            case '§':
                return 's';
            case '9':
                return 'g';
            case '♭':
                return 'b';
            case '†':
                return 't';
            case '¢':
                return 'c';
            default:
                return c;
        }
    }

    /// <summary>
    /// Strings are immutable, so the character is swapped in a copied array and a new string is
    /// built; the index must lie inside the string or the array write throws.
    /// </summary>
    string ReplaceCharInString(string str, int index, char newChar)
    {
        char[] chars = str.ToCharArray();
        chars[index] = newChar;
        return new string(chars);
    }
}
