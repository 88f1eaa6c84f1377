/*
 * Builds the horizontal level strip and snaps it to one element at a time. CreateNewLevels
 * instantiates level elements plus map, chest, quest and three-star-chest elements under the
 * content rect, appending each to elemTransform in strip order; FillElementsPositions turns that
 * order into one snap x-position per element, and an initial position is chosen. A drag cancels
 * the snap tweens kept in animIds, and on release WatchForStop waits for the flick to slow before
 * LeanToPosition tweens to a slot. ScrollSounds ticks as the content passes each element.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelScroll : MonoBehaviour
{
	private const float ANM_TME = 0.6f;

	[SerializeField]
	private GameObject _levelElementPrefab;
	[SerializeField]
	private GameObject _levelElementAdvancedPrefab;
	[SerializeField]
	private GameObject _levelElementQuestPrefab;
	[SerializeField]
	private GameObject _mapElementPrefab;
	[SerializeField]
	private GameObject _chestElementPrefab;
	[SerializeField]
	private GameObject _questElementPrefab; 
	[SerializeField]
	private GameObject _threeStarsChestElementPrefab;

	[SerializeField]
	private RectTransform _contentRectTransform;
	[SerializeField]
	public ScrollRect _scrollRect;

	private int _totalCount = 1;
	private int _bttnDistance;
	private float endDragX;

	List<int> mapIndexes = new List<int>();
	List<int> chestIndexes = new List<int>();
	List<int> questIndexes = new List<int>();

	List<Transform> elemTransform = new List<Transform>();
	List<LevelElement> levelElements = new List<LevelElement>();
	List<MapElement> mapElements = new List<MapElement>();
	List<ChestElement> chestElements = new List<ChestElement>();
	List<QuestElement> questElements = new List<QuestElement>();
	ThreeStarsChestElement threeStarsChestElement;

	private float _speedToStopScroll = 900;
	private float initDecelRate;
	private int startPos;

	void Awake()
	{
		// Saved so the deceleration that LeanToPosition lowers during a snap can be restored.
		initDecelRate = _scrollRect.decelerationRate;
		// small screen
		if (WindowManager.Instance.ScreenRatio < 1.5f)
		{
			_contentRectTransform.anchoredPosition = new Vector2(_contentRectTransform.anchoredPosition.x, _contentRectTransform.anchoredPosition.y - 30);
		}
	}

	public void CreateNewLevels(int episodeNumber, int totalCount)
	{
		// Only the first uncompleted level opens; later uncompleted levels stay locked and
		// non-interactable.
		int playerLevelCount = 1;

		// The leading and trailing fake elements pad the strip but are kept out of elemTransform,
		// so they are never snap targets.
		SpawnFakeElement();

		for (int i = 1; i <= totalCount; i++)
		{
			LevelAddInfo levelAddInfo = LevelsStorage.Instance.GetLevelAddInfo(episodeNumber - 1, i - 1);

			if (levelAddInfo.Hidden)
			{
				continue;
			}

			GameObject levelElementForm;

			if (LevelsStorage.Instance.IsQuestEpisode(PlayerPrefs.GetInt("SelectedEpisode", -1)))
			{
				levelElementForm = _levelElementQuestPrefab;
			}
			else if (levelAddInfo.Crystal == 1)
			{
				levelElementForm = _levelElementAdvancedPrefab;
			}
			else
			{
				levelElementForm = _levelElementPrefab;
			}

			GameObject item = Instantiate(levelElementForm);
			item.transform.SetParent(_contentRectTransform, false);
			item.name = "Level " + episodeNumber + "-" + LevelsStorage.Instance.GetFakeIndex(i - 1);
			elemTransform.Add(item.transform);

			var levelElement = item.GetComponent<LevelElement>();
			levelElements.Add(levelElement);

			if (levelElement != null)
			{
				bool isPassed = true;
				bool isJustOpened = false;

				string currentLevelId = LevelsStorage.Instance.GetLevelId(episodeNumber - 1, i - 1);
				isPassed = GameStateManager.Instance.IsCompleted(currentLevelId);

				if (isPassed)
				{
					levelElement.SetPassed();
				}
				else if (playerLevelCount > 0)
				{
					isJustOpened = true;
					playerLevelCount--;
					levelElement.SetOpened();
				}

				levelElement.SetLevelData(episodeNumber, i);
				levelElement.SetInteractableState(isPassed || isJustOpened);
				levelElement.SetStarCount(LevelsStorage.Instance.GetStarsByLevelId(currentLevelId));

				MapRegion map = LevelsStorage.Instance.GetMapForIndex(episodeNumber - 1, i - 1);
				if (map != null)
				{

					// The last level's region appears as a three-star chest until the map is
					// utilized and the chest is collected; other levels show a map element only
					// while the region is below Utilized.
					if (i == totalCount)
					{
						if (map.State < AddContentState.Utilized || !LevelsStorage.Instance.GetThreeStarsChestGot(LevelsWindow.Instance._selectedEpisode))
						{
							SpawnThreeStarsChestElement(map, LevelsStorage.Instance.GetFakeIndex(i));
						}
					}
					else
					{
						if (map.State < AddContentState.Utilized)
						{
							SpawnMapElement(map, LevelsStorage.Instance.GetFakeIndex(i - 1));
						}
					}
				}

				Chest chest = LevelsStorage.Instance.GetChestForIndex(episodeNumber - 1, i - 1);
				if (chest != null && !chest.IsReceived)
				{
					SpawnChestElement(chest, LevelsStorage.Instance.GetFakeIndex(i - 1));

					// Setting passedToNextDelay here makes the next level's SetOpened wait for
					// LevelsWindow.UpdatePositionAfterChest.
					if (isPassed)
						GameStateManager.Instance.passedToNextDelay = true;
				}

				Quest quest = LevelsStorage.Instance.GetQuestForIndex(episodeNumber - 1, i - 1);
				if (quest != null && !quest.IsCompleted)
				{
					SpawnQuestElement(quest, LevelsStorage.Instance.GetFakeIndex(i - 1));
				}
			}
			else
			{
				Debug.LogError("LevelElement component missing");
			}
		}

		SpawnFakeElement();

		FillElementsPositions();

		// An unfinished Levels tutorial starts at the first slot; a finished episode with missing
		// stars goes to the first level under three stars; otherwise the reached level.
		if (PlayerPrefs.GetInt("TutorialType" + TutorialType.Levels, 0) == 0)
		{
			ScrollToStart(0, true);
		}
		else if (LevelCompleteLessThanThreeStars())
		{
			SetFirstLevelMissingStars();
		}
		else
		{
			SetStartPosition();
		}

		StartCoroutine(ScrollSounds());
	}

	/// <summary>
	/// Reapplies pass/open state and stars to the existing elements with the same one-open-level
	/// rule and restarts the map, chest and three-star-chest elements; nothing is created or
	/// removed.
	/// </summary>
	public void UpdateLevels()
	{
		int playerLevelCount = 1;

		foreach (var levelElement in levelElements)
		{
			bool isPassed = true;
			bool isJustOpened = false;

			string currentLevelId = LevelsStorage.Instance.GetLevelId(levelElement.EpisodeNumber, levelElement.LevelNumber);
			isPassed = GameStateManager.Instance.IsCompleted(currentLevelId);

			if (isPassed)
			{
				levelElement.SetPassed();
			}
			else if (playerLevelCount > 0)
			{
				isJustOpened = true;
				playerLevelCount--;
				levelElement.SetOpened();
			}
			levelElement.SetInteractableState(isPassed || isJustOpened);

			levelElement.SetStarCount(LevelsStorage.Instance.GetStarsByLevelId(currentLevelId));
		}

		foreach (var element in mapElements)
		{
			element.Start();
		}

		foreach (var element in chestElements)
		{
			element.Start();
		}

		if (threeStarsChestElement != null)
		{
			threeStarsChestElement.Start();
		}
	}

	void SpawnMapElement(MapRegion map, int elementIndex)
	{
		GameObject element = Instantiate(_mapElementPrefab);
		element.transform.SetParent(_contentRectTransform, false);
		element.name = "Map " + map.PieceId;
		elemTransform.Add(element.transform);

		var mapElement = element.GetComponent<MapElement>();
		mapElements.Add(mapElement);
		mapElement.SetPieceId(map.PieceId);

		if (map.State != AddContentState.Found)
		{
			mapIndexes.Add(elementIndex);
		}
	}

	void SpawnThreeStarsChestElement(MapRegion map, int elementIndex)
	{
		GameObject element = Instantiate(_threeStarsChestElementPrefab);
		element.transform.SetParent(_contentRectTransform, false);
		element.name = "ThreeStarsChest " + map.PieceId;
		elemTransform.Add(element.transform);

		threeStarsChestElement = element.GetComponent<ThreeStarsChestElement>();
		threeStarsChestElement.SetPieceId(map.PieceId);
	}

	void SpawnChestElement(Chest chest, int elementIndex)
	{
		GameObject element = Instantiate(_chestElementPrefab);
		element.transform.SetParent(_contentRectTransform, false);
		element.name = "Chest " + chest.Id;
		elemTransform.Add(element.transform);

		var chestElement = element.GetComponent<ChestElement>();
		chestElements.Add(chestElement);
		chestElement.SetChest(chest);

		if (chest.State != AddContentState.Found)
		{
			chestIndexes.Add(elementIndex);
		}
	}

	void SpawnQuestElement(Quest quest, int elementIndex)
	{
		GameObject element = Instantiate(_questElementPrefab);
		element.transform.SetParent(_contentRectTransform, false);
		element.name = "Quest " + quest.Id;
		elemTransform.Add(element.transform);

		var questElement = element.GetComponent<QuestElement>();
		questElements.Add(questElement);
		questElement.SetQuest(quest);

		if (quest.State != AddContentState.Found)
		{
			questIndexes.Add(elementIndex);
		}
	}

	void SpawnFakeElement()
	{
		GameObject element = Instantiate(_mapElementPrefab);
		element.transform.SetParent(_contentRectTransform, false);
		element.name = "Fake";

		LeanTween.alpha(element.GetComponent<RectTransform>(), 0, 0);
	}

	/// <summary>
	/// Every slot assumes the first element's width, and elemTransform needs at least one entry;
	/// slot i sits at -(i+1)·w - w/2, e.g. width 200 gives -300 for slot 0 and -500 for slot 1.
	/// </summary>
	void FillElementsPositions()
	{
		_totalCount = elemTransform.Count;
		_bttnDistance = (int)elemTransform[0].gameObject.GetComponent<RectTransform>().sizeDelta.x;

		positions = new List<float>();
		for (int i = 1; i <= _totalCount; i++)
		{
			positions.Add((i * -_bttnDistance) - (_bttnDistance * 0.5f));
		}
	}

	/// <summary>
	/// Turns a level's visible index into a slot by counting not-yet-Found extras placed after
	/// earlier levels, e.g. a map after level 2 and a chest after level 4 give level 5 an offset of
	/// 2, slot 7. An extra with the same index follows the level and is not counted.
	/// </summary>
	int GetOffsetForScroll(int levelIndex)
	{
		int offset = 0;

		foreach (int index in mapIndexes)
		{
			if (levelIndex > index)
			{
				offset++;
			}
		}

		foreach (int index in chestIndexes)
		{
			if (levelIndex > index)
			{
				offset++;
			}
		}

		foreach (int index in questIndexes)
		{
			if (levelIndex > index)
			{
				offset++;
			}
		}

		return offset;
	}

	void SetStartPosition()
	{
		int completedLevelCount = LevelsStorage.Instance.CompletedLevelCount(LevelsWindow.Instance._selectedEpisode);

		completedLevelCount = LevelsStorage.Instance.GetFakeIndex(completedLevelCount);

		startPos = completedLevelCount + GetOffsetForScroll(completedLevelCount);

		if (GameStateManager.Instance.passedToNextLevel)
		{
			OnPassToNextLevel();
		}
		else
		{
			LeanToPosition(startPos, true);
		}

		LooseScroll();
	}

	/// <summary>
	/// For an unfinished episode the screen locks, the strip jumps to the slot before startPos and
	/// 0.1 s later slides forward, e.g. startPos 5 jumps to 4 then moves to 5. startPos stays
	/// decremented, so MoveFromStart(1) after a chest lands on the original slot.
	/// </summary>
	void OnPassToNextLevel()
	{
		GameStateManager.Instance.passedToNextLevel = false;

		if (!LevelsStorage.Instance.IsEpisodeCompleted(LevelsWindow.Instance._selectedEpisode))
		{
			ScreenLock.Instance.Activate(false);

			int posToSet = startPos;
			--startPos;

			LeanTween.delayedCall(0.1f, () =>
				LeanToPosition(posToSet));
		}

		LeanToPosition(startPos, true);
	}

	private bool LevelCompleteLessThanThreeStars()
	{
		int selectedEpisode = LevelsWindow.Instance._selectedEpisode;
		int selectedLevel = PlayerPrefs.GetInt("SelectedLevel");

		AddContentState mapState;
		MapRegion map = LevelsStorage.Instance.GetMapForIndex(selectedEpisode, selectedLevel);
		if (map != null)
		{
			mapState = map.State;
		}
		else
		{
			// A level without a map region counts as utilized, so only a pending map blocks the
			// missing-stars start.
			mapState = AddContentState.Utilized;
		}

		// Episode stars are compared with three per level, e.g. 20 levels need 60.
		return
			LevelsStorage.Instance.IsEpisodeCompleted(selectedEpisode) &&
			LevelsStorage.Instance.GetEpisodeStars(selectedEpisode) < LevelsStorage.Instance.LevelCount(selectedEpisode) * 3 &&
			mapState >= AddContentState.Utilized;
	}

	private void SetFirstLevelMissingStars()
	{
		// If every level has three stars, no level is found and the strip opens at slot 0.
		int needLevelIndex = 0;
		int episodeIndex = LevelsWindow.Instance._selectedEpisode;

		for (int i = 0; i < LevelsStorage.Instance.LevelCount(episodeIndex); i++)
		{
			int levelStars = LevelsStorage.Instance.GetStarsByIndex(episodeIndex, i);
			if (levelStars < 3)
			{
				// Hidden levels have no element, so the level's visible position is used.
				needLevelIndex = LevelsStorage.Instance.GetFakeIndex(episodeIndex, i);
				break;
			}
		}

		needLevelIndex += GetOffsetForScroll(needLevelIndex);
		LeanToPosition(needLevelIndex, true);
	}

	public void MoveFromStart(int offset)
	{
		LeanToPosition(startPos + offset);
	}

	public void ScrollToStart(int offset = 0, bool immediate = false)
	{
		LeanToPosition(offset, immediate);
	}

	public void ScrollToEnd(int offset = 0, bool immediate = false)
	{
		LeanToPosition(elemTransform.Count - 1 + offset, immediate);
	}

	void LooseScroll()
	{
		LeanTween.delayedCall(0.5f, () =>
		{
			_scrollRect.movementType = ScrollRect.MovementType.Elastic;
			_scrollRect.elasticity = 0.05f;
		});
	}

	/// <summary>
	/// Cancels the move, deceleration and restore tweens so an unfinished snap does not pull
	/// against the new drag.
	/// </summary>
	public void StartDrag()
	{
		_scrollRect.decelerationRate = initDecelRate;

		foreach (int anim in animIds)
		{
			LeanTween.cancel(anim);
		}
	}

	public void StopDrag()
	{
		endDragX = _contentRectTransform.anchoredPosition.x;
		StartCoroutine(WatchForStop());
	}

	List<float> positions;
	int GetClosest()
	{
		int closest = 0;
		float pos = 0f;
		float minDist = float.PositiveInfinity;
		for (int i = 0; i < positions.Count; i++)
		{
			pos = Mathf.Abs(_contentRectTransform.anchoredPosition.x - positions[i]);
			if (pos < minDist)
			{
				closest = i; minDist = pos;
			}
		}
		return closest;
	}

	IEnumerator WatchForStop()
	{
		while (true)
		{
			// Under 20 units of travel since release, snap to the nearest slot; otherwise go one
			// slot past it in the direction of motion. Positive velocity moves toward less
			// negative x, which means lower slots, hence closest - 1.
			if (Mathf.Abs(_scrollRect.velocity.x) < _speedToStopScroll)
			{
				int closest = GetClosest();

				if (Mathf.Abs(endDragX - _contentRectTransform.anchoredPosition.x) < 20) LeanToPosition(closest);
				else if (_scrollRect.velocity.x > 0) LeanToPosition(closest - 1);
				else LeanToPosition(closest + 1);

				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	private const float WEIGHT_EPS = 1e-6f;
	int[] animIds = new int[3];

	void LeanToPosition(int pos, bool immediate = false)
	{
		// Immediate calls use zero duration and skip the deceleration tweens. Otherwise inertia
		// fades to nearly zero over 0.3 s so it does not fight the 0.6 s move, and it is restored
		// at 0.7 s. Targets outside the range clamp to the first or last slot.
		float animTime = immediate ? 0.0f : ANM_TME;

		int curPos = Mathf.Clamp(pos, 0, _totalCount - 1);
		Vector2 targetVal = new Vector2(positions[curPos], _contentRectTransform.anchoredPosition.y);
		animIds[0] = LeanTween.move(_contentRectTransform, targetVal, animTime).setEase(LeanTweenType.easeOutSine).id;

		if (!immediate)
		{
			animIds[1] = LeanTween.value(this.gameObject, initDecelRate, WEIGHT_EPS, ANM_TME * 0.5f).setOnUpdate(
				(float val) =>
				{
					_scrollRect.decelerationRate = val;
				}).id;

			animIds[2] = LeanTween.delayedCall(ANM_TME + 0.1f, () =>
			{
				_scrollRect.decelerationRate = initDecelRate;
			}).id;
		}
	}

	private float lastSounded = -1;

	private void PlaySoundIfNeeded()
	{
		// val is the position in slot units, an integer at each slot centre, e.g. width 200 and x
		// -300 give -2. The tolerance grows with speed (0.05 at 100 units/s, zero at rest), so
		// fast frames still tick, and lastSounded blocks repeats at one slot.
		float val = (float)(_contentRectTransform.anchoredPosition.x - _bttnDistance * 0.5) / _bttnDistance;
		float nearestIntVal = Mathf.Round(val);

		if (Mathf.Abs(nearestIntVal - val) < 0.0005f * Mathf.Abs(_scrollRect.velocity.x)
			&& lastSounded != nearestIntVal)
		{
			lastSounded = nearestIntVal;
			Singleton<AudioController>.Instance.PlaySound(SoundType.LevelsScroll);
		}
	}

	IEnumerator ScrollSounds()
	{
		yield return new WaitForEndOfFrame();

		while (true)
		{
			PlaySoundIfNeeded();

			yield return new WaitForEndOfFrame();
		}
	}
}
