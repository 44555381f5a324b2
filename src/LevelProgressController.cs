/*
 * Counts the target objects in the scene and runs the level-end sequence once the last one is
 * removed. RegisterTargetRemoved notifies listeners of the static targetRemoved action, counts
 * down, plays a random clip and starts CompleteLevel at zero. CompleteLevel records progress in
 * PlayerPrefs under GameController's keys, animates the camera, bloom and mesh emission, and then
 * calls GameController.StartNextLevel.
 */
using UnityEngine;
using System.Collections;
using System;
using DG.Tweening;
using UnityStandardAssets.CinematicEffects;

[RequireComponent(typeof(AudioSource))]
public class LevelProgressController : MonoBehaviour
{
	public AudioClip[] targetRemovedSounds;
	public static Action targetRemoved;

	private int _numTargetsLeft;
	private AudioSource _audioSource;

	private void Start()
	{
		// The count is taken only here, so targets created after Start are not included.
		_numTargetsLeft = FindObjectsOfType<TargetObject>().Length;
		_audioSource = GetComponent<AudioSource>();
	}

	public virtual void RegisterTargetRemoved()
	{
		if (targetRemoved != null)
		{
			targetRemoved();
		}

		_numTargetsLeft--;

		if (_numTargetsLeft <= 0)
		{
			StartCoroutine(CompleteLevel());
		}

		if (targetRemovedSounds.Length > 0)
		{
			// Random.Range with int arguments excludes the maximum, so the index always falls
			// within the array.
			_audioSource.PlayOneShot(targetRemovedSounds[UnityEngine.Random.Range(0, targetRemovedSounds.Length)]);
		}
	}

	private IEnumerator CompleteLevel()
	{
		// store the last completed level
		if (PlayerPrefs.HasKey (GameController.LAST_LEVEL_STARTED_KEY)) {
			int lastStartedLevel = PlayerPrefs.GetInt(GameController.LAST_LEVEL_STARTED_KEY);
			int lastCompletedLevel = -1;
			if (PlayerPrefs.HasKey(GameController.LAST_LEVEL_COMPLETED_KEY))
			{
					lastCompletedLevel  = PlayerPrefs.GetInt(GameController.LAST_LEVEL_COMPLETED_KEY);
			}

			// Progress only moves forward. With level 2 started and nothing stored, -1 is replaced
			// by 2. If level 3 is already stored as completed, replaying level 2 leaves it at 3.
			if (lastStartedLevel > lastCompletedLevel)
			{
				PlayerPrefs.SetInt(GameController.LAST_LEVEL_COMPLETED_KEY, lastStartedLevel);
			}
		}

		// switch camera to auto movement and ease its speed in
		var cmo = FindObjectOfType<CameraMouseOrbit>();
		if (cmo != null)
		{
			cmo.interactable = false;
			cmo.autoMovement = true;

			// store current values
			float origAutoX = cmo.autoSpeedX;
			// These speeds are saved before being zeroed, so the tweens below can ease each one
			// back from zero to its value over two seconds.
			float origAutoY = cmo.autoSpeedY;
			float origAutoDist = cmo.autoSpeedDistance;

			// reset current values
			cmo.autoSpeedX = 0f;
			cmo.autoSpeedY = 0f;
			cmo.autoSpeedDistance = 0f;

			// tween to normal values
			DOTween.To(() => cmo.autoSpeedX, x=>cmo.autoSpeedX=x, origAutoX, 2f).SetEase(Ease.OutSine);
			DOTween.To(() => cmo.autoSpeedY, x=>cmo.autoSpeedY=x, origAutoY, 2f).SetEase(Ease.OutSine);
			DOTween.To(() => cmo.autoSpeedDistance, x=>cmo.autoSpeedDistance=x, origAutoDist, 2f).SetEase(Ease.OutSine);

			// fade to black screen
			var screenFade = FindObjectOfType<CameraFade>();
			if (screenFade != null)
			{
				DOVirtual.DelayedCall(3.5f, () =>
				{
					screenFade.FadeOut(2f);
				});
			}
		}

		// increasing bloom intensity
		var bloom = FindObjectOfType<Bloom>();

		if (bloom != null)
		{
			DOTween.To(() => bloom.settings.intensity, x=>bloom.settings.intensity=x, 2.0f, 2.0f)
				.SetDelay(1.5f)
				.SetEase(Ease.InQuint);
		}

		// paint everything and wait
		MeshRenderer[] meshRenderers = FindObjectsOfType<MeshRenderer>();
		float delay = 0.4f;
		for (int i=0; i < meshRenderers.Length; i++)
		{
			// The waits shrink by 10% each step (0.4, 0.36, 0.324 s), so ten renderers take about
			// 2.6 s in total, and any count stays under 4 s.
			yield return new WaitForSeconds(delay);
			delay *= 0.9f; // start slower and speed up.

			// add the emission
			meshRenderers[i].material.DOFloat(1f, "_Emission", 0.4f);
		}

		DOVirtual.DelayedCall(2.5f, () =>
		{
			GameController.StartNextLevel();
		});
	}
}
