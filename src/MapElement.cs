/*
 * A map-piece tile in the levels scroll. Its progress lives in PlayerPrefs under "MapPieceState_"
 * plus the piece id. The states are compared as ordered numbers: Found, then ShownInLevels, then
 * Received. A newly found piece plays a chain-break unlock and then behaves as a click. A click
 * marks it received, preloads the Map scene and lets it activate only after a fly-up and a screen
 * fade.
 */
using BraviNor;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;


public class MapElement : ScrollElement {
	private const float ANIM_TIME = 0.3f;
	[SerializeField]
	private Image _pieceImage;
	[SerializeField]
	private Transform _lockImage;


	private string _pieceId = string.Empty;

	/// <summary>
	/// SetPieceId must run before Start, or the lookup uses a key with an empty id.
	/// </summary>
	public void Start() {
		if (JustFound()) {
			UnlockPiece();
		}
	}

	public void SetPieceId(string pieceId) {
		_pieceId = pieceId;
	}

	protected override bool JustFound() {
		return PlayerPrefs.GetInt("MapPieceState_" + _pieceId, 0) >= AddContentState.Found.GetHashCode();
	}

	private void UnlockPiece() {
		// Pieces not yet shown as unlocked lock the screen and play the unlock after 0.8 s. Pieces
		// already shown simply become tappable.
		if (PlayerPrefs.GetInt("MapPieceState_" + _pieceId) < AddContentState.ShownInLevels.GetHashCode()) {
			ScreenLock.Instance.Activate(false);
			Invoke("OnOpen", 0.8f);
		}
		else {
			SetInteractable();
		}
	}

	protected override void OnOpen() {
		ScreenLock.Instance.Activate(false);
		// The chain burst is placed one unit above the lock icon.
		LevelsWindow.Instance.SetChainBurst(new Vector2(_lockImage.position.x, _lockImage.position.y + 1.0f));

		SetInteractable();
		PlayerPrefs.SetInt("MapPieceState_" + _pieceId, AddContentState.ShownInLevels.GetHashCode());
		Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak);
		Invoke("OnClick", 0.8f);
	}

	public void SetInteractable() {
		interactable = true;
		_lockImage.gameObject.SetActive(false);
	}

	protected override void OnClick() {
		ScreenLock.Instance.Activate(false);
		PlayerPrefs.SetInt("MapPieceState_" + _pieceId, AddContentState.Received.GetHashCode());

		// The first piece ever opened switches Play on the main menu over to the Map scene and
		// starts the rewards controller.
		if(PlayerPrefs.GetInt ("MapActivated", 0) == 0) {
			PlayerPrefs.SetInt ("MapActivated", 1);
			RewardsController.Instance.SetStart ();
		}

		var loading = SceneManager.LoadSceneAsync("Map");
		// The scene loads in the background but stays inactive until the fly-up and fade finish.
		loading.allowSceneActivation = false;
		
		// The piece image flies to y = 500 over 0.9 s (three times ANIM_TIME).
		LeanTween.moveY (_pieceImage.rectTransform, 500f	, ANIM_TIME * 3f).setEase (LeanTweenType.easeInCubic).setOnComplete (() => {
			ScreenLock.Instance.FadeScreen(()=>{
				ScreenLock.Instance.Deactivate();
				GameStateManager.Instance.showPackPopup = true;
				ScreenLock.Instance.Deactivate();
				loading.allowSceneActivation = true;
				WindowManager.Instance.SetCurrentWindow (WindowName.MAP_WINDOW);
			});
		});
	}
}
