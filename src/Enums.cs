/*
 * Declares an internal class that holds no members and no behaviour.
 */
using UnityEngine;

internal class Enums
{

}
