/*
 * Keeps a pause menu across scenes. Once interactable is set, which GameController does when a
 * scene starts, Escape fades the menu in or out and locks or unlocks camera orbiting.
 */
using UnityEngine;
using DG.Tweening;
using UnityStandardAssets.CinematicEffects;

public class PauseController : MonoBehaviour
{
	private CanvasGroup _canvas;
	public bool interactable = false;

	private void Start()
	{
		DontDestroyOnLoad(this.gameObject);

		_canvas = GetComponentInChildren<CanvasGroup>(true);
		_canvas.gameObject.SetActive(false);

		// Stops the Android back button, which Unity reports as Escape, from quitting the app, so
		// it toggles the menu instead.
		Input.backButtonLeavesApp = false;
	}

	private void Update()
	{
		if (!interactable)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			var cmo = FindObjectOfType<CameraMouseOrbit>();
			if (!_canvas.gameObject.activeSelf)
			{
				_canvas.gameObject.SetActive(true);
				_canvas.alpha = 0.0f;
				_canvas.DOFade(1f, 0.5f);
				cmo.interactable = false;
			}
			else
			{
				_canvas.DOFade(0f, 0.5f).OnComplete(() =>
				{
					_canvas.gameObject.SetActive(false);
				});
				cmo.interactable = true;
			}
		}
	}

	public virtual void Restart()
	{
		_canvas.DOFade(0f, 0.5f).OnComplete(() =>
		{
			// restart the level
			GameController.StartNextLevel();
			_canvas.gameObject.SetActive(false);
		});
	}
}
