using UnityEngine;

/// <summary>
/// Class that simply stores material used in the background in the scene
/// </summary>
public class UsedMaterialProvider: MonoBehaviour
{
    /// <summary>
    /// Its colour is used as the new background colour when a piece has no next colour reference.
    /// </summary>
    public Material usedMaterial;
}
