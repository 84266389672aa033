/*
 * Declares StaticData, a class with no members.
 */
using UnityEngine;

public class StaticData
{
   
}
