using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fades the screen to black through a black overlay.
/// </summary>
public class CameraFade : MonoBehaviour
{
    /// <summary>
    /// The black overlay; it is transparent at start.
    /// </summary>
    public CanvasGroup overlay;

    private void Start()
    {
        overlay.alpha = 0f;
    }

    public virtual void FadeOut(float duration)
    {
        overlay.DOFade(1f, duration);
    }
}
