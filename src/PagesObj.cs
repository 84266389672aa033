/*
 * An asset listing page assets in order; PPageManager builds one page and one dot per entry.
 */
#nullable enable
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "PageObj", menuName = "Scriptable Objects/PageObj")]
public class PagesObj : ScriptableObject
{
    public List<PageItemsObj> PagesItems;
}
