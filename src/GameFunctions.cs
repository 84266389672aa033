/*
 * Script commands for a visual novel scene: each method marked as a game command drives one
 * subsystem (audio, dialogue box, phone, background, characters, choices, text building). The
 * constructor reads the subsystem singletons, resets the dialogue box and hooks the phone's click
 * and app-icon events back into this class. Two pieces of state are shared across commands. The
 * dialogue history grows with Say and Append, and each change is pushed to the overlay. The phone
 * restriction message is set by RestrictPhone and UnrestrictPhone and checked whenever the player
 * taps the phone.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Scripting;

using DG.Tweening;

/// <summary>
/// Preserve keeps the class and each command from being removed by Unity's managed code stripping.
/// </summary>
[Preserve]
public class GameFunctions
{
    private AudioManager am;
    private GameManager gm;
    private DialogueSystem ds;
    private BackgroundSystem bs;
    private CharacterSystem cs;
    private OverlaySystem os;
    private CanvasSystem canvs;
    private InGameCellphoneSystem cellsys;
    private TextArchitect architect;
    private ChoiceSystem choiceSys;
    private ChoiceArchitect choiceArchitect;
    /// <summary>
    /// Starts as an empty string rather than null so the setter can call Equals on it on the first
    /// assignment.
    /// </summary>
    private string dialogueHistory = "";

    public CanvasScaler MainCanvasScaler;

    /// <summary>
    /// Null or whitespace means the phone may open; any other text blocks opening and is shown as
    /// the alert.
    /// </summary>
    private string PhoneRestrictionMessage;

    

    public string DialogueHistory
    {
        get { return dialogueHistory; }
        set
        {
            // Assignments that change nothing are skipped, so the overlay text is not rewritten
            // needlessly.
            if (!dialogueHistory.Equals(value))
            {
                // Prevent Dialogue History From Being longer than a text mesh pro object's limit (65,535 characters)
                if (value.Length > 65535)
                {
                    // Drops a fixed 32,384 leading characters and keeps the newest text; for
                    // example, a 70,000-character history keeps its last 37,616 characters.
                    dialogueHistory = value.Substring(32384);
                }
                else
                {
                    dialogueHistory = value;
                }
                if (os != null) os.SetDialogueHistoryText(dialogueHistory);
            }

        }
    }

    /// <summary>
    /// Reads gm.State on every access instead of caching it, so commands always act on whatever
    /// state the manager holds at that moment.
    /// </summary>
    private GameState gameState
    {
        get
        {
            return gm.State;
        }
    }

    private GameSettings gameSettings
    {
        get
        {
            return gm.Settings;
        }
    }

    public bool IsTextArchitectBuilding
    {
        get
        {
            return architect.isBuilding;
        }
    }

    /// <summary>
    /// Must run after the subsystem singletons exist, because ds, choiceSys, cellsys and
    /// CanvasSystem.instance are dereferenced right away.
    /// </summary>
    public GameFunctions()
    {
        gm = GameManager.instance;
        ds = DialogueSystem.instance;
        bs = BackgroundSystem.instance;
        cs = CharacterSystem.instance;
        canvs = CanvasSystem.instance;
        os = OverlaySystem.instance;
        choiceSys = ChoiceSystem.instance;
        cellsys = InGameCellphoneSystem.instance;
        am = AudioManager.instance;

        ds.dialogueContainer.dialogueText.text = "";
        ds.dialogueContainer.nameText.text = "";
        // The name box starts empty and invisible, which is the state Say looks for before fading
        // it in for the first named line.
        ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>().alpha = 0;

        architect = new TextArchitect(ds.dialogueContainer.dialogueText);
        choiceArchitect = new ChoiceArchitect(choiceSys.choiceMenuContainer);
        // Text is revealed character by character rather than shown all at once.
        architect.buildMethod = TextArchitect.BuildMethod.typewriter;

        MainCanvasScaler = CanvasSystem.instance.MainCanvas.GetComponent<CanvasScaler>();

        cellsys.OnPhoneAppIconClicked += Cellsys_OnPhoneAppIconClicked;

        // Assigns rather than subscribes, so this replaces any earlier hook; phone taps now go
        // through ReqOpenPhone.
        cellsys.OnPhoneClicked = ReqOpenPhone;
    }

    /// <summary>
    /// Returns true to let the phone open when no restriction is set. Otherwise it shows the
    /// restriction text as an alert and returns false, so the phone stays closed.
    /// </summary>
    public bool ReqOpenPhone()
    {
        if (string.IsNullOrWhiteSpace(PhoneRestrictionMessage))
        {
            return true;
        }
        DisplayAlert(PhoneRestrictionMessage);
        return false;
    }


    /// <summary>
    /// Every app icon gets the same alert, whatever app name is passed in e.
    /// </summary>
    private void Cellsys_OnPhoneAppIconClicked(object sender, string e)
    {
        DisplayAlert("I don't need to use this right now.");
    }

    #region Audio
    [Preserve]
    [GameCommand()]
    public void StopAudio()
    {
        am.StopAudio();
    }

    [Preserve]
    [GameCommand()]
    public void PlayAudio(string Key)
    {
        am.PlayAudio(Key);
    }
    #endregion

    #region Dialogue, Text, dialogue history

    [Preserve]
    [GameCommand()]
    public void ClearDialogueHistory()
    {
        DialogueHistory = string.Empty;
    }

    [Preserve]
    [GameCommand()]
    public void SetNameColorRgb(int r, int g, int b)
    {
        // The 0 to 255 values are scaled to Color's 0 to 1 range; for example, 255,128,0 gives orange.
        ds.dialogueContainer.nameText.color = new Color(r / 255f, g / 255f, b / 255f);
    }

    [Preserve]
    [GameCommand()]
    public void WaitInput()
    {

    }

    [Preserve]
    [GameCommand()]
    public void UnHideDialogueBox()
    {
        // Tweens the box's CanvasGroup alpha to 1 over one second; HideDialogueBox mirrors this
        // down to 0.
        ds.dialogueContainer.root.GetComponent<CanvasGroup>().DOFade(1, 1);
    }

    [Preserve]
    [GameCommand()]
    public void HideDialogueBox()
    {
        ds.dialogueContainer.root.GetComponent<CanvasGroup>().DOFade(0, 1);
    }

    #endregion

    #region Cellphone inGame functions
    [Preserve]
    [GameCommand()]
    public void UnrestrictPhone()
    {
        PhoneRestrictionMessage = string.Empty;
    }

    [Preserve]
    [GameCommand()]
    public void RestrictPhone(string message)
    {
        // A blank or whitespace message behaves the same as UnrestrictPhone, because ReqOpenPhone
        // treats it as no restriction.
        PhoneRestrictionMessage = message;
    }
    #endregion

    #region Game Control
    [Preserve]
    [GameCommand()]
    public async Task SleepAsync(int msDelay)
    {
        // Waits the given milliseconds without blocking the main thread; 0 completes at once, and
        // Task.Delay throws for negatives other than -1.
        await Task.Delay(msDelay);
    }

    [Preserve]
    [GameCommand()]
    public void OpenPhone()
    {
        cellsys.OpenPhone();
    }

    [Preserve]
    [GameCommand()]
    public void ClosePhone()
    {
        cellsys.ClosePhone();
    }

    [Preserve]
    [GameCommand()]
    public void DisplayAlert(string text, float timeout = 2f)
    {
        os.DisplayAlert(text, timeout);
    }
    #endregion

    #region Background
    [Preserve]
    [GameCommand()]
    public void SetBackground(string BackgroundName, string StateName)
    {
        // Stores the background and state pair in the game state before showing it, so the state
        // always records the latest background requested.
        gameState.LastBackground = (BackgroundName, StateName);
        bs.SetBackground(BackgroundName, StateName);
    }
    #endregion 

    #region Character
    [Preserve]
    [GameCommand()]
    public void SetCharacterUIIndexToBottom(string CharName)
    {
        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        // In a UI hierarchy, earlier siblings are drawn first, so the first sibling ends up behind
        // every other character.
        CharGameObj.GetComponent<RectTransform>().SetAsFirstSibling();
    }

    [Preserve]
    [GameCommand()]
    public void SetCharacterUIIndexToTop(string CharName)
    {
        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        // The last sibling is drawn last, so it appears in front of the others.
        CharGameObj.GetComponent<RectTransform>().SetAsLastSibling();
    }

    [Preserve]
    [GameCommand()]
    public void SetCharacterUIIndex(string CharName, int index)
    {
        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        CharGameObj.GetComponent<RectTransform>().SetSiblingIndex(index);
    }

    [Preserve]
    [GameCommand()]
    public void HideCharacter(string CharName, float duration = 0.5f)
    {
        _ = cs.FadeOutCharacter(CharName, duration); // Dont wait for completion
    }

    [Preserve]
    [GameCommand()]
    public void ShowCharacter(string CharName, string State, float x, float y, float duration = 0.5f)
    {
        cs.FadeInCharacterWithStateAt(CharName, State, x, y, duration); // Dont wait for completion
    }

    [Preserve]
    [GameCommand()]
    public void SetCharacterSize(string CharName, float x, float y)
    {

        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        // Sets the rect size immediately, with no tween, unlike the scale and move commands below.
        CharGameObj.GetComponent<RectTransform>().sizeDelta = new Vector2(x, y);
    }

    [Preserve]
    [GameCommand()]
    public void SetCharacterScale(string CharName, float x, float y)
    {
        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        // Tweens to the new scale over a fixed 0.5 seconds; the Vector3 built from two values gets
        // a z scale of 0.
        CharGameObj.GetComponent<RectTransform>().DOScale(new Vector3(x, y), 0.5f);
    }

    [Preserve]
    [GameCommand()]
    public void MoveCharacterToPos(string CharName, float x, float y, float duration = 0.5f)
    {
        GameObject CharGameObj;

        if (!cs.CharacterPool.TryGetValue(CharName, out CharGameObj))
        {
            Debug.LogError("Character " + CharName + " Does not exist/was not successfully instantiated.");
            return;
        }

        // Moves in the parent's local space over the given duration, 0.5 seconds by default.
        CharGameObj.GetComponent<RectTransform>().DOLocalMove(new Vector3(x, y), duration);
    }
    #endregion

    #region Say and Instructions
    [Preserve]
    [GameCommand()]
    public void Say(string name, string text)
    {
        // The name box fades out only when the line has no speaker but the previous one did, and
        // fades in only when a speaker follows a line without one. Between two named lines it
        // stays visible and only the text changes.
        if (string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(ds.dialogueContainer.nameText.text))
        {
          ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>().DOFade(0, 0.5f);
        }
        else if (!string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(ds.dialogueContainer.nameText.text))
        {
          ds.dialogueContainer.nameRoot.GetComponent<CanvasGroup>().DOFade(1, 0.5f);
        }

        ds.dialogueContainer.nameText.text = name;

        TextArchitectBuild(text);

        // Narration is stored as "\ntext\n" and speech as "\nName: \"text\"". For example,
        // Say("Guide", "Hi") adds a newline, then Guide: "Hi".
        if (string.IsNullOrWhiteSpace(name))
        {
            DialogueHistory = DialogueHistory + "\n" + text + "\n";
        }
        else
        {
            DialogueHistory = DialogueHistory + "\n" + name + ": \"" + text + "\"";
        }
    }

    [Preserve]
    [GameCommand()]
    public void Goto(string destination)
    {
        InputManager.instance.JumpStoryTo(destination);
    }
    #endregion

    #region ChoiceHandling
    // Commands for In-Game Choices

    [Preserve]
    [GameCommand()]
    public void DisplayChoice(string choiceKey)
    {
        ChoiceData choiceData;

        // An unknown key only logs an error and returns, so no menu is shown.
        if (!gameState.ChoiceDataDict.TryGetValue(choiceKey, out choiceData))
        {
            Debug.LogError("ChoiceData with key " + choiceKey + " was not found");
            return;
        }

        choiceArchitect.ShowChoiceMenu(choiceData);
    }


    [Preserve]
    [GameCommand()]
    public void RemoveChoiceItem(string choiceKey, string itemkey)
    {
        // The dictionary indexer throws if choiceKey was never created with NewChoice. Every item
        // whose key matches is removed, and a key that matches nothing leaves the list unchanged.
        gameState.ChoiceDataDict[choiceKey].choiceItems.RemoveAll(x => x.choiceItemKey == itemkey);
    }

    [Preserve]
    [GameCommand()]
    public void AddChoiceItem(string choiceKey, string key, string text, string destination)
    {
        // Requires NewChoice to have run for choiceKey first. Item keys are not checked, so adding
        // the same key twice gives two items, and RemoveChoiceItem removes both.
        gameState.ChoiceDataDict[choiceKey].choiceItems.Add(new ChoiceItem()
        {
            choiceItemKey = key,
            choiceText = text,
            destination = destination,
        });
    }

    [Preserve]
    [GameCommand()]
    public void NewChoice(string key)
    {
        // Replaces any choice already stored under this key, discarding its items.
        gameState.ChoiceDataDict[key] = new ChoiceData()
        {
            Key = key,
            choiceItems = new List<ChoiceItem>(),
        };
    }
    #endregion

    #region Text Handling

    /// <summary>
    /// Methods for handling text architect
    /// </summary>
    [Preserve]
    [GameCommand()]
    public void Append(string text)
    {
        TextArchitectAppend(text);
        // Unlike Say, the appended text is added to the history after a single newline, with no
        // speaker name.
        DialogueHistory = DialogueHistory + "\n" + text;
    }

    public void TextArchitectBuild(string text)
    {
        architect.Build(text);
    }

    public void TextArchitectAppend(string text)
    {
        architect.Append(text);
    }

    /// <summary>
    /// The first call sets hurryUp to speed up the reveal; a call made while hurryUp is already set
    /// finishes the text at once.
    /// </summary>
    public void TextArchitectHurry()
    {
        if (!architect.hurryUp)
        {
            architect.hurryUp = true;
        }
        else
        {
            architect.ForceComplete();
        }
    }

    #endregion

}
