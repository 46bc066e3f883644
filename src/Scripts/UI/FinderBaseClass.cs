using UnityEngine;

/// <summary>
/// Base of the game screens and the modal screens.
/// </summary>
public class FinderBaseClass : MonoBehaviour
{
}
