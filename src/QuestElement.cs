/*
 * A quest tile in the levels scroll. SetQuest fills it with the quest's bonus pack tiles, sizes
 * them and starts them bobbing. Unlock and click state are read from and written to the quest's
 * State.
 */
using BraviNor;
using UnityEngine;


public class QuestElement : ScrollElement {
	[SerializeField]
	private BonusItemsSetter bonusItemsContainer;

	private Quest _quest;

	/// <summary>
	/// SetQuest must run before Start, because JustFound reads _quest.
	/// </summary>
	public void Start() {
		if (JustFound()) {
			UnlockQuest();
		}
	}

	public void SetQuest (Quest quest) {
		_quest = quest;
		bonusItemsContainer.SetBonusInfo(Singleton<ServerConfig>.Instance.Config.GetBonusPack(_quest.Id));
		ScaleTiles ();
		AnimTiles();
	}

	protected override void OnClick() {
		_quest.State = AddContentState.Received;
	}

	protected override bool JustFound() {
		return _quest.State >= AddContentState.Found;
	}


	private void UnlockQuest() {
		// A quest not yet shown locks the screen, and OnOpen follows 0.8 s later. A quest already
		// shown only becomes tappable.
		if (_quest.State < AddContentState.ShownInLevels) {
			ScreenLock.Instance.Activate(false);
			Invoke("OnOpen", 0.8f);
		}
		else {
			SetInteractable();
		}
	}

	public void SetInteractable() {
		interactable = true;
	}

	protected override void OnOpen() {
		// Opening skips ShownInLevels and marks the quest Received straight away, then releases
		// the screen lock and shows the quest popup.
		_quest.State = AddContentState.Received;
		ScreenLock.Instance.Deactivate();
		LevelsWindow.Instance.advancedInfoPopup.ShowForQuest(_quest.Id);
		SetInteractable();
		GameStateManager.Instance.passedQuest = true;
	}

	private void ScaleTiles() {
		// This undoes the layout's scale and then takes 80% of it. For example, a layout scale of
		// 0.5 gives tiles a local scale of 1/0.5 × 0.8 = 1.6.
		Vector3 scale = new Vector3 (1.0f / _layoutTransform.localScale.x, 1.0f / _layoutTransform.localScale.y, 1);
		scale *= 0.8f;
		foreach (var tile in bonusItemsContainer.Tiles) {
			tile.gameObject.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Each active tile bobs 7 units up and back over 1 s. Start times are staggered 0.2 s apart,
	/// and inactive tiles do not advance the stagger.
	/// </summary>
	private void AnimTiles() {
		float moveY = 7f;
		float time = 1f;
		int delay = 0;
		foreach (var tile in bonusItemsContainer.Tiles) {
			if (!tile.gameObject.activeSelf)
				continue;
			float anchor = tile.gameObject.transform.localPosition.y;
			float newPos = anchor + moveY;
			LeanTween.moveLocalY(tile.gameObject, newPos, time).setDelay(delay * 0.2f).setEase(LeanTweenType.easeInOutSine).setLoopPingPong();

			delay++;
		}
	}
}
