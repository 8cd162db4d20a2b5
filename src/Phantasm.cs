using UnityEngine;

/// <summary>
/// Developer-device companion added at boot next to PhantasmMediator; nothing reads it.
/// </summary>
public class Phantasm : MonoBehaviour
{
}
