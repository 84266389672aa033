using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a choice menu with one button per item; taps are blocked until an item is picked.
/// </summary>
public class ChoiceArchitect
{
    private readonly ChoiceMenuContainer container;

    public ChoiceArchitect(ChoiceMenuContainer container)
    {
        this.container = container;
    }

    public void ShowChoiceMenu(ChoiceData choiceData)
    {
        // The menu is shown first, so the new buttons' labels are found in an active hierarchy.
        container.root.SetActive(true);
        ClearButtons();
        foreach (var item in choiceData.choiceItems)
        {
            var button = Object.Instantiate(container.buttonPrefab, container.buttonsParent.transform);
            button.name = item.choiceItemKey;
            button.GetComponentInChildren<TMP_Text>().text = item.choiceText;
            string destination = item.destination;
            button.GetComponent<Button>().onClick.AddListener(() => Pick(destination));
        }

        InputManager.instance.BlockNext = true;
    }

    private void Pick(string destination)
    {
        container.root.SetActive(false);
        ClearButtons();
        InputManager.instance.BlockNext = false;
        InputManager.instance.JumpStoryTo(destination);
    }

    private void ClearButtons()
    {
        for (int i = container.buttonsParent.transform.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(container.buttonsParent.transform.GetChild(i).gameObject);
        }
    }
}
