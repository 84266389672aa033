using System;
using UnityEngine;

[Serializable]
public class TokenDto
{
    public string ClientName;
}

/// <summary>
/// The credentials asset that GameManager holds; a blank ClientName is filled in when the game data loads.
/// </summary>
[CreateAssetMenu(fileName = "APICreds", menuName = "Scriptable Objects/APICreds")]
public class APICreds : ScriptableObject
{
    public TokenDto TokenDto = new TokenDto();
}
