using UnityEngine;

/// <summary>
/// Survives scene loads; each scene containing it adds another copy.
/// </summary>
public class MusicController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Only affects root objects, so this must sit at hierarchy root.
        DontDestroyOnLoad(gameObject);
    }

}
