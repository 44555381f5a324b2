/*
 * Fades tutorial texts in step with removed targets: text1 fades in after a delay, the first
 * removal fades it out and brings in text2, and a later removal fades text2 out and unsubscribes
 * from the static event.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Class that controls the tutorial text fading in and out
/// </summary>
public class TutorialController : MonoBehaviour
{
    public Text text1;
    public Text text2;

    private int _targetCount;

    void Start()
    {
        LevelProgressController.targetRemoved += HandleTargetRemoved;
        Color color = text1.color;
        color.a = 0;
        text1.color = color;
        text1.DOFade(1.0f, 1.0f).SetDelay(3.0f);
    }

    private void HandleTargetRemoved()
    {
        _targetCount++;
        if (_targetCount == 1)
        {
            // Killing the pending delayed fade-in keeps it from overriding this fade-out.
            text1.DOKill();
            text1.DOFade(0.0f, 1.5f);

            // Unsubscribing here keeps the else branch, which uses text2, from ever running.
            if (text2 == null)
            {
                LevelProgressController.targetRemoved -= HandleTargetRemoved;
                return;
            }

            Color color = text2.color;
            color.a = 0;
            text2.color = color;
            text2.DOFade(1.0f, 1.0f).SetDelay(3.0f);
            text2.gameObject.SetActive(true);
        }
        else
        {
            text2.DOKill();
            text2.DOFade(0.0f, 1.5f);
            LevelProgressController.targetRemoved -= HandleTargetRemoved;
        }
    }

    void OnDestroy()
    {
        LevelProgressController.targetRemoved -= HandleTargetRemoved;
    }
}
