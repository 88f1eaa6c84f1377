/*
 * Keeps the lives button in step with LivesController. It shows the life count with a normal or
 * empty sprite, or a countdown with the unlimited sprite while lives are unlimited. It refreshes
 * on enable and on each LivesCountUpdated event, and animates additions before refreshing.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Animator = UnityEngine.Animator;


public class LivesButton : MonoBehaviour {
	[SerializeField]
	private Image livesButton;
	[SerializeField]
	private GameObject livesPlus;
	[SerializeField]
	private Text livesAmount;

	[SerializeField]
	private Sprite livesSprite;
	[SerializeField]
	private Sprite noLivesSprite;
	[SerializeField]
	private Sprite unlimitedLivesSprite;

	[SerializeField]
	private Animator animator;


	private void OnEnable () {
		UpdateLivesInternal();
		LivesController.Instance.LivesCountUpdated += UpdateLivesButton;
	}

	private void OnDisable () {
		LivesController.Instance.LivesCountUpdated -= UpdateLivesButton;
	}

	public void OnClick () {
		animator.Play("LivesButtonClick");
	}

	/// <summary>
	/// An added life plays the add animation and refreshes a moment later. Every other update type
	/// refreshes at once.
	/// </summary>
	private void UpdateLivesButton(LivesController.LivesCountUpdateType updateType) {
		if (updateType == LivesController.LivesCountUpdateType.AddedLive) {
			AnimateAddLife();
		}
		else {
			UpdateLivesInternal();
		}
	}

	private void UpdateLivesInternal() {
		// While lives are unlimited, the amount text shows the remaining time rather than a count,
		// and a coroutine keeps it ticking.
		if (LivesController.Instance.IsLivesUnlimited) {
			livesButton.sprite = unlimitedLivesSprite;
			UpdateLivesUnlimitedTimer();
			StartCoroutine(UnlimitedLivesCountdown());
		}
		else {
			livesAmount.text = LivesController.Instance.LivesCount.ToString();

			if (LivesController.Instance.LivesCount == 0) {
				livesButton.sprite = noLivesSprite;
			}
			else {
				livesButton.sprite = livesSprite;
			}
		}

		// The plus marker is optional. It is hidden while lives are unlimited.
		if (livesPlus != null)
			livesPlus.SetActive(!LivesController.Instance.IsLivesUnlimited);
	}

	private void AnimateAddLife() {
		Singleton<AudioController>.Instance.PlaySound(SoundType.LifeAdd);

		animator.Play("AddOneLife");
		// Invoke looks the method up by its name string, so renaming UpdateLivesInternal breaks
		// this call silently. The 0.1 s delay lets the animation start before the number changes.
		Invoke("UpdateLivesInternal", 0.1f);
	}

	private void UpdateLivesUnlimitedTimer() {
		livesAmount.text = TimeFormatter.GetFormattedTime(LivesController.Instance.UnlimitedLivesTimer);
	}

    /// <summary>
    /// Redraws the timer every 0.2 s and ends itself as soon as unlimited lives run out.
    /// </summary>
    private IEnumerator UnlimitedLivesCountdown() {
        while(true) {
            yield return new WaitForSeconds(0.2f);
            if(!LivesController.Instance.IsLivesUnlimited) {
                yield break;
            }
            UpdateLivesUnlimitedTimer();
        }
    }
}
