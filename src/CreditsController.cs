/*
 * Button handler that starts the game at the first level.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CreditsController : MonoBehaviour
{	
    public virtual void Play()
    {
		// start game
		GameController.StartFirstLevel();
    }
}
