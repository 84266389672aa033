/*
 * An asset listing the app icons of one page, each a sprite plus the app name passed on when the
 * icon is clicked.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InGameCellphoneAppIconObj
{
    public Sprite Icon;
    public string AppName;
}

[CreateAssetMenu(fileName = "PageItemsObj", menuName = "Scriptable Objects/PageItemsObj")]
public class PageItemsObj : ScriptableObject
{
    [SerializeField] public List<InGameCellphoneAppIconObj> Apps;
}
