/*
 * Loads a text script, runs it line by line through a ScriptParser, and keeps the position in
 * GameManager's state. Start builds the GameFunctions, CommandInvoker and ScriptParser chain and
 * starts the loader coroutine. The loader waits for saved data, preprocesses the chosen script on
 * a worker thread while the main thread shows progress, and then runs the current line. Each OnTap
 * runs lines until one that waits for the player, such as say or displaychoice, and then moves
 * past it. Lines ending in a colon are labels that map names to line indices for JumpTo.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MessagePack;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ScriptDefinition
{
    public string? name;
    public TextAsset? scriptAsset;
}

public class StoryManager : MonoBehaviour
{
    GameManager? gm;
    OverlaySystem? os;
    private GameFunctions? gameFunctions;
    private CommandInvoker? ci;
    private ScriptParser? sp;

    private bool BlockInput;

    [SerializeField] private List<ScriptDefinition> Scripts = new();
    [SerializeField] private string StartupScriptName = "startup";
    
    /// <summary>
    /// Both read through gm, so they work only after Start has assigned it.
    /// </summary>
    GameState gameState => gm!.State;
    GameSettings gameSettings => gm!.Settings;

    // Script Cache
    List<string>? CurrentScriptLinesCache = new();
    
    /// <summary>
    /// This returns the live list, so clearing it empties the script that RunCurrentLine sees until
    /// the loader swaps in a new list.
    /// </summary>
    public List<string> GetCurrentScriptLinesCache => CurrentScriptLinesCache!;

    /// <summary>
    /// Keeps CurrentLine, except that the loader raises a negative value to 0.
    /// </summary>
    public void Reload() => StartCoroutine(LoadCurrentScriptCoroutine());
    
    // Unity main thread sync context
    private SynchronizationContext? unityContext;

    private void Start()
    {


        // Start runs on the main thread, so this is Unity's context. The loader's worker posts its
        // results through it.
        unityContext = SynchronizationContext.Current;

        os = OverlaySystem.instance;
        li.LoadingDescriptionText = "Loading Script...";
        li.LoadingText = "Loading...";
        li.LoadingDialogueName = "-Hana";
        li.LoadingDialogueText = "Nobody wants something defective.";
        li.Progress01 = 0f;

        os.UpdateLoadingInfo(li);

        gm = GameManager.instance;

        gameFunctions = new GameFunctions();
        ci = new CommandInvoker(gameFunctions!);
        sp = new ScriptParser(ci!);

        // Load JSON data for saves.
        os.ShowLoadingOverlay();
        StartCoroutine(LoadCurrentScriptCoroutine());
    }

    public void JumpTo(string Destination)
    {
        // A missing label logs an error and leaves the position unchanged.
        if (!gameState.Labels.TryGetValue(Destination, out var line))
        {
            Debug.LogError($"Destination label {Destination} was not found.");
            return;
        }

        // RunCurrentLine passes over the label line itself, so this tap runs the first line after
        // it.
        gameState.CurrentLine = line;
        OnTap();
    }


    public void OnTap()
    {
        // A tap while text is still being written finishes the text instead of advancing.
        if (gameFunctions!.IsTextArchitectBuilding)
        {
            gameFunctions.TextArchitectHurry();
            return;
        }

        if (BlockInput)
        {
            return;
        }
        if (RunCurrentLine())
        {
            gameState.CurrentLine += 1;
        }
    }


    // Returns true if current line should increment after executing function
    bool RunCurrentLine()
    {
        // A line past the end of the script does nothing.
        if (gameState.CurrentLine >= CurrentScriptLinesCache!.Count)
            return false;
        var line = CurrentScriptLinesCache![gameState.CurrentLine];
        Debug.Log($"Running: {line}");

        // Label lines only mark a position. They are passed over, and the next line runs in the
        // same tap.
        if (line.EndsWith(':'))
        {
            gameState.CurrentLine += 1;
            return RunCurrentLine();
        }

        var current = gameState.CurrentLine;
        try
        {
            sp!.ExecuteLine(line);
        }
        catch (Exception e)
        {
            // A failing line is logged, and the script still moves on as if it had run.
            Debug.LogException(e);
        }

        if (!line.ToLower().StartsWith("say") &&
            !line.ToLower().StartsWith("append") &&
            !line.ToLower().StartsWith("waitinput") &&
            !line.ToLower().StartsWith("goto") &&
            !line.ToLower().StartsWith("displaychoice"))
        {
            gameState.CurrentLine += 1;
            return RunCurrentLine();
        }

        // A goto that jumped has already run its label's lines and advanced, so it asks for no
        // further step.
        return gameState.CurrentLine == current;
    }

    


    private LoadingOverlay_Info li = new LoadingOverlay_Info();

    // Asynchronous script loader that uses exchange to communicate with the cross threads

    IEnumerator LoadCurrentScriptCoroutine()
    {
        // The task is polled each frame, so the main thread is not blocked. If loading fails, the
        // error is logged and the script loads with whatever state is present.
        if (!gm!.isLoaded)
        {
            var loadTask = gm.LoadGameDataAsync();
            while (!loadTask.IsCompleted)
            {
                yield return null;
            }
            if (loadTask.IsFaulted)
            {
                Debug.LogError($"Task failed: {loadTask.Exception}");
            }
        }
        yield return null;

        // Startup script
        if (string.IsNullOrWhiteSpace(gameState.CurrentScript))
        {
            gameState.CurrentScript = StartupScriptName;
        }

        // Scripts are matched by exact name, and the first match is used.
        var scriptDef = Scripts.Find(s => s.name == gameState.CurrentScript);
        if (scriptDef == null)
        {
            Debug.LogError($"Startup script '{gameState.CurrentScript}' not found!");
            os!.HideLoadingOverlay();
            yield break;
        }
        var scriptText = scriptDef.scriptAsset!.text;
        yield return null;

        var lines = scriptText.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
        int linesCount = lines.Length;

        float loadingProgress = 0;
        float loadingMax = 0.98f;
        bool loading = true;


        _ = Task.Run(() =>
        {
            List<string> localCache = new();
            var localLabels = new Dictionary<string, int>();

            for (int i = 0; i < linesCount; i++)
            {
                var line = lines[i].Trim();

                if (!string.IsNullOrWhiteSpace(line))
                {
                    // is comment
                    if (line.StartsWith(@"//"))
                    {
                        continue;
                    }

                    localCache.Add(line);

                    if (line.EndsWith(':'))
                    {
                        // The key is the text before the first colon. The index points into the
                        // filtered list that CurrentLine walks, so dropped comments and blank
                        // lines don't shift it. For example, if "intro:" is the sixth kept line,
                        // Labels["intro"] is 5.
                        localLabels[line.Split(':', StringSplitOptions.None)[0]] = localCache.Count - 1;
                    }


                }

                // Atomic update for progress (helps with thread safety)
                Interlocked.Exchange(ref loadingProgress, ((float)i / linesCount * loadingMax));
            }

            // The results are swapped in on the main thread, and loading is cleared in the same
            // step, so the wait loop ends only once the new lines are in place.
            unityContext!.Post(_ =>
            {
                gameState.Labels = localLabels;
                CurrentScriptLinesCache = localCache;
                loading = false;
            }, null);
        });



        // The worker's progress tops out at 0.98. For example, at i = 50 of 100 lines it reads
        // 0.49 and the text shows 49%. While progress is still 0, the bar stays hidden.
        while (loading)
        {
            // Atomic read
            li.Progress01 = Interlocked.CompareExchange(ref loadingProgress, 0, 0);

            // Update UI
            li.LoadingDescriptionText = $"Loading Script... ({(int)(li.Progress01 * 100)}%)";
            os!.UpdateLoadingInfo(li);
            yield return null;
        }

        if (gameState.CurrentLine < 0)
        {
            // Raising a negative position to 0 keeps RunCurrentLine from indexing below the list.
            gameState.CurrentLine = 0;
        }

        // Restores the saved background before the first line runs.
        if (!string.IsNullOrWhiteSpace(gameState.LastBackground.Item1))
        {
            gameFunctions!.SetBackground(gameState.LastBackground.Item1, gameState.LastBackground.Item2);
        }

        os!.HideLoadingOverlay();
        // Runs the current line, so a new game shows its first waiting line and a loaded save
        // shows the saved line again.
        OnTap();
    }
}
