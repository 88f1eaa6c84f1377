/*
 * Drives one level button in the level-select strip. LevelScroll calls SetPassed or SetOpened,
 * then SetLevelData, SetInteractableState and SetStarCount. While the element is enabled, a
 * coroutine rescales it every frame by its distance from a focus point and switches glow, dust and
 * stone visuals according to the _state string. A click plays a press animation and then starts
 * the level, shows the start popup or offers lives. Opening can wait for LevelsWindow's
 * onScrollAfterChest, after which a delayed unlock animation shows the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelElement : ScrollElement
{
	[SerializeField]
	private Transform _StoneMoveTransform;

	[SerializeField]
	private GameObject _Stone;

	[SerializeField]
	private GameObject _Lock;

	[SerializeField]
	private Image _crystal;

	[SerializeField]
	private Image _centerGlow;

	[SerializeField]
	private ParticleSystem _dust;
	[SerializeField]
	private GameObject _GlowObject;

	[SerializeField]
	private GameObject _DustObject;

	[SerializeField]
	private Text _Text;

	private const string LEVEL_NAME_FORMAT = "{0}";

	/// <summary>
	/// Stays null until SetPassed or an opening sets it, so SetVisualState leaves locked elements
	/// unchanged and their clicks do nothing while lives remain.
	/// </summary>
	private string _state;

	[SerializeField]
	private Transform _baseContainer;

	[SerializeField]
	private Image[] _starImage;

	[SerializeField]
	private float _scaleElementRatio = 3f;
	[SerializeField]
	private float _scaleLevelRatio = 3f;

	private float ratioX;
	private float ratioS;

	public int EpisodeNumber { get; private set; }
	public int LevelNumber { get; private set; }

	public void Start()
	{
		_GlowObject.SetActive(false);
		_DustObject.SetActive(false);
		_StoneMoveTransform.gameObject.SetActive(false);

		ApplyLevelStyle();
	}

	void OnEnable()
	{
		StartCoroutine(UpdateElementScale());
	}

	private void ApplyLevelStyle()
	{
		_crystal.color = LevelsWindow.Instance._currLevelStyle.crystalColor;
		_dust.startColor = LevelsWindow.Instance._currLevelStyle.dustColor;

		AnimCenterGlow();
	}

	public void SetInteractableState(bool state)
	{
		interactable = state;
	}

	/// <summary>
	/// Arguments are one-based and stored zero-based; the label uses the visible position, e.g.
	/// levelNumber 3 stores 2 and shows GetFakeIndex(2) + 1.
	/// </summary>
	public void SetLevelData(int episodeNumber, int levelNumber)
	{
		EpisodeNumber = episodeNumber - 1;
		LevelNumber = levelNumber - 1;

		_Text.text = string.Format(LEVEL_NAME_FORMAT, LevelsStorage.Instance.GetFakeIndex(LevelNumber) + 1);
	}

	public void SetStarCount(int count)
	{
		// Set all off
		foreach (var item in _starImage)
		{
			item.enabled = false;
		}

		count = Mathf.Clamp(count, 0, _starImage.Length);

		// Enable to current

		for (int i = 0; i < count; i++)
		{
			_starImage[i].enabled = true;
		}
	}

	private IEnumerator UpdateElementScale()
	{
		while(true)
		{
			// ratioX peaks at 1.75 at world x -1.75 and drops one per unit of distance; ratioS
			// maps ratioX -2.5..1.75 to 0..1.7, e.g. x = 0 gives ratioX 0 and ratioS 1.
			ratioX = 1.75f - Mathf.Abs(transform.position.x + 1.75f);

			if(ratioX >= -2.5f)
			{
				ratioS = (ratioX + 2.5f) / 2.5f;

				_layoutTransform.localScale = new Vector3(WIDTH_TRANSFORM + ratioS / _scaleLevelRatio, 
					HEIGHT_TRANSFORM + ratioS * 1.25f / _scaleLevelRatio, Z_SCALE);

				// Glow, dust and stone stretch turn on only within 2.75 units of the focus point;
				// from 2.75 to 4.25 units the element grows but stays plain.
				if (ratioX >= -1)
				{
					SetVisualState(true, ratioS);
				}
				else
				{
					SetVisualState(false); 
				}
			}
			else
			{
				_layoutTransform.localScale = new Vector3(WIDTH_TRANSFORM, HEIGHT_TRANSFORM, Z_SCALE);
				SetVisualState(false);
			}

			_baseContainer.localScale = new Vector2(1 / _layoutTransform.localScale.x, 1 / _layoutTransform.localScale.y);

			yield return new WaitForEndOfFrame();
		}
	}

	private void SetVisualState(bool inCenter, float ratioS = 0)
	{
		if(_state == "PASS")
		{
			_GlowObject.SetActive(inCenter);
			_DustObject.SetActive(inCenter);
		}
		else if(_state == "OPEN")
		{
			_GlowObject.SetActive(inCenter);
			_DustObject.SetActive(inCenter);
			_Stone.SetActive(!inCenter);
			_StoneMoveTransform.gameObject.SetActive(inCenter);

			if(ratioS != 0)
				_StoneMoveTransform.localScale = new Vector2(1, 1 + ratioS / _scaleElementRatio);
		}
	}

	public void SetPassed()
	{
		_Stone.SetActive(false);
		_Lock.SetActive(false);

		_state = "PASS";
	}

	/// <summary>
	/// With passedToNextDelay set, OnOpen is queued until LevelsWindow.UpdatePositionAfterChest
	/// fires it; otherwise a level reached just now animates open and any other unlocks at once.
	/// </summary>
	public void SetOpened()
	{
		if(GameStateManager.Instance.passedToNextDelay)
		{
			// scroll after CHEST
			LevelsWindow.Instance.onScrollAfterChest += OnOpen;
		}
		else
		{
			_state = "OPEN";

			if (this.JustFound())
				OnOpen();
			else
				SetOpenState();
		}
	}

	private void SetOpenState()
	{
		_state = "OPEN";

		_Lock.SetActive(false);
	}

	protected override void OnClick()
	{
		LevelsWindow.Instance.TutorialHide();
		
		AnimClick(true, OnClickAfterAnimation);

		Singleton<AudioController>.Instance.PlaySound(SoundType.ButtonClick);
	}

	void OnClickAfterAnimation()
	{
		if (LivesController.Instance.LivesCount > 0)
		{
			if (_state == "PASS" || _state == "OPEN")
			{
				GameStateManager.Instance.SelectedEpisode = EpisodeNumber;
				GameStateManager.Instance.SelectedLevel = LevelNumber;

				if(EpisodeNumber == 0 && LevelNumber == 0)
				{
					// first level
					LoadingScreen.Instance.StartLoadingLevel();
				}
				else
				{
					LevelsWindow.Instance.startLevelPopup.Show();
				}
			}
		}
		else
		{
			LevelsWindow.Instance.OnBuyLivesButtonClick();
		}
	}

	protected override bool JustFound()
	{
		return GameStateManager.Instance.passedToNextLevel;
	}

	protected override void OnOpen()
	{
		_state = "OPEN";

		// Invoke looks the method up by this name string, so renaming OpenAnim stops the unlock
		// animation without a compile error.
		Invoke("OpenAnim", 0.8f);
	}

	void OpenAnim()
	{
		_Lock.SetActive(false);
		LevelsWindow.Instance.SetChainBurst(new Vector2(_Lock.transform.position.x, _Lock.transform.position.y));
		// After 0.3 s the screen lock taken in LevelScroll.OnPassToNextLevel is released; at the
		// configured rate level of episode 0 the rate popup opens first, with startLevelPopup.Show
		// passed as its callback.
		LeanTween.delayedCall(0.3f, () =>
		{
			ScreenLock.Instance.Deactivate();
			GameStateManager.Instance.SelectedLevel = LevelNumber;

			if (EpisodeNumber == 0 && LevelNumber == Singleton<ServerConfig>.Instance.Config.Common.LevelToShowRate)
			{
				LevelsWindow.Instance.rateGamePopup.Show(LevelsWindow.Instance.startLevelPopup.Show);
			}
			else
			{
				// new level information
				LevelsWindow.Instance.startLevelPopup.Show();
			}
		});

		Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak);
	}

	private void AnimCenterGlow()
	{
		if (_centerGlow == null) return;
		
		float dt = UnityEngine.Random.Range(0.2f, 1.2f);
		_centerGlow.color = LevelsWindow.Instance._currLevelStyle.crystalColor;
		LeanTween.alpha(_centerGlow.rectTransform, 0.2f, 1 + dt).setLoopPingPong();
	}
}
