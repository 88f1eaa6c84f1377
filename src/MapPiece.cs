/*
 * Implements a clickable map piece whose progress state is kept in PlayerPrefs under a key built
 * from its id, so it survives restarts. UpdateState turns the stored state into visuals. Received
 * plays a fly-in and moves the state to ShownOnMap, and ShownOnMap pulses a glow. PopupShown picks
 * bonus, quest or explored visuals depending on unfinished content, and Utilized hides everything.
 * Each visual setter also assigns onClick, which a pointer press runs after a short scale
 * animation. The first click opens an info panel and marks the piece PopupShown; later clicks move
 * the camera or open level popups. CheckForUtilize promotes finished quest, bonus and pack pieces
 * to Utilized.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using SmartLocalization;

public class MapPiece : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] public SpriteRenderer pieceRenderer;
    [SerializeField] public SpriteRenderer pieceBright;
    [SerializeField] public GameObject mark;
	[SerializeField] private GameObject bonusObject;
	[SerializeField] private GameObject foundedObject;
    [SerializeField] private GameObject foundedObjectBright;
    [SerializeField] private SpriteRenderer foundedSprite;
    [SerializeField] private GameObject _stars;
    [SerializeField] private GameObject _starsOn;
    [SerializeField] private ParticleSystem burst;
    [SerializeField] private GameObject cameraPoint;
    [SerializeField] public PieceType type;
    [SerializeField] public string id = string.Empty;
    [SerializeField] public int packNum = -1;
	[SerializeField] public int bonusLevelNum = -1;
	[SerializeField] public string bonusPackId = string.Empty;
	
	private float _offColor = 0f;
    private Action onClick;
    private bool packIconRaised;
    
    public Vector3 CameraPoint
    {
		get
		{
			// Without an assigned camera point, the camera targets the piece's own position.
			return cameraPoint == null ? transform.position : cameraPoint.transform.position;
		}
    }
    
    public AddContentState State {
        get {
            // A piece whose state was never stored reads as 0. Pieces sharing an id also share one
            // stored state.
            return (AddContentState)PlayerPrefs.GetInt("MapPieceState_" + id, 0);
        }
        set {
            PlayerPrefs.SetInt("MapPieceState_" + id, (int)value);
        }
    }

    public bool PopupShown {
        get {
            return State == AddContentState.PopupShown;
        }
        // The setter writes PopupShown whatever value is assigned, and saves PlayerPrefs at once.
        set {
            State = AddContentState.PopupShown;
            PlayerPrefs.Save();
        }
    }
    
    /// <summary>
    /// Only Quest, Bonus and Pack pieces can become Utilized. A pack also needs its three-star
    /// chest collected, and every other type returns at the default case.
    /// </summary>
    public void CheckForUtilize()
    {
		if (State == AddContentState.Utilized)
		{
			return;
		}
		
		switch (type)
		{
			case PieceType.Quest:
				if (HasUnfinishedQuest())
				{
					return;
				}
				
				break;
			case PieceType.Bonus:
				if (HasUnfinishedBonusLevel())
				{
					return;
				}
				
				break;
			case PieceType.Pack:
				if (HasUncompletedPack() || !LevelsStorage.Instance.GetThreeStarsChestGot(packNum))
				{
					return;
				}
				
				break;
			default:
				return;
		}
		
		// The setter only stores the value; visuals stay as they are until UpdateState runs.
		State = AddContentState.Utilized;
	}

    public void Activate()
    {
        _stars.SetActive(false);
        // Stars sit at a quarter of the found icon's x and 0.3 below it. SetPackIcon moves them
        // again for finished packs.
        _stars.transform.localPosition = new Vector2(foundedObject.transform.localPosition.x * 0.25f, foundedObject.transform.localPosition.y - 0.3f);
        _starsOn.SetActive(false);
        UpdateState();
        gameObject.SetActive(true);
    }
    
    public void AnimateTutorial()
    {
        gameObject.SetActive(true);
        
        AnimatePieceShineOnce(() =>
	    {
            pieceBright.gameObject.SetActive(false);
            gameObject.SetActive(false);
        });
    }

    public void HidePieceShine()
    {
        // A zero-duration tween makes the glow invisible immediately.
        LeanTween.alpha(pieceBright.gameObject, 0, 0);
    }
    
    public void AnimatePieceShineOnce(Action callback)
    {
        pieceBright.gameObject.SetActive(true);
        pieceBright.sprite = pieceRenderer.sprite;

        // setLoopPingPong(1) fades the glow in over 0.2 s and back out once before the callback
        // runs.
        LeanTween.alpha(pieceBright.gameObject, 1f, 0.2f)
            .setLoopPingPong(1)
            .setOnComplete(callback);
    }

    public void UpdateState()
    {
		// States past Received force the piece fully opaque before applying the state.
		if (State > AddContentState.Received)
		{
			LeanTween.alpha(gameObject, 1f, 0f);
		}
		
        switch (State)
        {
            case AddContentState.Received:
                SetReceived();
                break;
            case AddContentState.ShownOnMap:
                SetUnexplored();
                break;
            case AddContentState.PopupShown:
                SetPopupShown();
                break;
            case AddContentState.Utilized:
                SetUtilized();
                break;
            default:
                break;
        }

        // Special cases run after the state visuals, so a rewarded-video icon always reflects
        // current video availability.
        SetSpecialCases();
    }

    private void SetSpecialCases()
    {
        switch (type)
        {
            case PieceType.RewardedVideo:
                SetVideoImage(MapWindow.Instance.RewardedVideoAvailable());
                break;
            default:
                break;
        }
    }

    void BrightON(bool _active)
    {
        if (foundedObjectBright != null)
        {
            // Alpha is reset to 0 before toggling, so a re-enabled glow starts invisible and then
            // pulses between 0 and 0.5 every half second without end.
            LeanTween.alpha(foundedObjectBright, 0f, 0f);
            foundedObjectBright.SetActive(_active);

            if (_active)
            {
                LeanTween.alpha(foundedObjectBright, 0f, 0f);
                LeanTween.alpha(foundedObjectBright, 0.5f, 0.5f)
                .setLoopPingPong().setEase(LeanTweenType.easeOutQuad);
            }
        }
    }

    private void SetReceived()
    {
        Debug.Log("AL " + gameObject.GetComponent<SpriteRenderer>().color.a);

        mark.SetActive(true);
        bonusObject.SetActive(false);
        foundedObject.SetActive(false);
        BrightON(false);
        onClick = new Action(ShowInfoPanel);
        // The state advances before the animation, so a later UpdateState takes the ShownOnMap
        // path and does not replay the fly-in.
        State = AddContentState.ShownOnMap;

        NewPieceAnimation();
    }

    private void NewPieceAnimation()
    {
        // Input stays locked from here until the shine callback calls Deactivate.
        ScreenLock.Instance.Activate(false);
        AudioController.Instance.PlaySound(SoundType.HintReverse);

        Vector3 origPos = gameObject.transform.localPosition;
        SpriteRenderer renderer = gameObject.GetComponent<SpriteRenderer>();
        int origOrder = renderer.sortingOrder;
        
        float flyTime = 0.5f;

        // Sorting order 50 draws the flying piece above its neighbours; the original order is
        // restored when the flight ends.
        renderer.sortingOrder = 50;

        // The piece snaps to its parent's origin at 5x scale. Over 0.5 s it flies back to its
        // original position, shrinks to 1, spins 720 degrees (two turns) and fades in within the
        // first 0.25 s.
        LeanTween.moveLocal(gameObject, new Vector2(0f, 0f), 0);
        LeanTween.scale(gameObject, new Vector2(5f, 5f), 0f);

        LeanTween.moveLocal(gameObject, origPos, flyTime);
        LeanTween.scale(gameObject, Vector2.one, flyTime);
        LeanTween.alpha(gameObject, 1f, flyTime / 2);
        LeanTween.rotateZ(gameObject, 720f, flyTime);


        LeanTween.delayedCall(flyTime, () => {
            burst.Play();
            AudioController.Instance.PlaySound(SoundType.StarWin3);
            renderer.sortingOrder = origOrder;

            pieceBright.color = new Color(1f, 1f, 1f, 0f);

            AnimatePieceShineOnce(() => { 
                ScreenLock.Instance.Deactivate();

                // The "Map17" branch does not return, so the endless glow below also starts after
                // the tutorial opens. The pack branch returns early and clears showPackPopup after
                // a one-second delay.
                if (id == "Map17") {
                    MapWindow.Instance._tutorialMap.Show();
                } else if (packNum > 0 && packNum != 6 && GameStateManager.Instance.showPackPopup) {
                    LeanTween.alpha(gameObject, 1f, 0f);
                    pieceBright.gameObject.SetActive(false);
                    ShowInfoPanel();

                    LeanTween.delayedCall(1f, () => {
                        GameStateManager.Instance.showPackPopup = false;
                    });

                    return;
                }
                
                LeanTween.alpha(pieceBright.gameObject, 1f, 0.5f)
                .setLoopPingPong().setEase(LeanTweenType.easeInExpo);
            });
        });
    }

    private void SetUnexplored()
    {
        mark.SetActive(true);
        bonusObject.SetActive(false);
        foundedObject.SetActive(false);
        BrightON(false);
        
        // The glow starts 0.1 s after the state visuals are applied.
        LeanTween.delayedCall(0.1f, AnimateUnexplored);
        
        onClick = new Action(ShowInfoPanel);
    }

    private void AnimateUnexplored()
    {
        pieceBright.sprite = pieceRenderer.sprite;
        pieceBright.color = new Color(1f, 1f, 1f, 0f);
        pieceBright.gameObject.SetActive(true);

        // A random period of 0.5 to 0.8 s keeps unexplored pieces from pulsing in step.
        float randTime = 0.5f + UnityEngine.Random.Range(0.0f, 0.3f);
        LeanTween.alpha(pieceBright.gameObject, 1f, randTime)
            .setLoopPingPong().setEase(LeanTweenType.easeInExpo);
    }

    private void SetPopupShown()
    {
        // An unfinished bonus level is checked before an unfinished quest, so a piece with both
        // shows the bonus visuals.
        if (HasUnfinishedBonusLevel()) {
            SetBonusLevelExplored();
        } else if (HasUnfinishedQuest()) {
            SetQuestLevelExplored();
        } else {
            SetExplored();
        }
    }
    
    private bool HasUnfinishedBonusLevel()
    {
        // -1 means no bonus level. Bonus levels are looked up in the bonus episode.
        return bonusLevelNum >= 0 && !GameStateManager.Instance.IsCompleted(LevelsStorage.Instance.GetLevelId(LevelsStorage.BonusEpisodeNum, bonusLevelNum));
    }
    
    private bool HasUnfinishedQuest()
    {
		if (type == PieceType.Quest)
		{
			// With no quests for the episode, episode completion decides the result. Otherwise any
			// incomplete quest counts as unfinished, and non-quest types always return false.
			System.Collections.Generic.List<Quest> currentQuests = LevelsStorage.Instance.GetQuestsForEpisode(packNum);
			
			if (currentQuests == null || currentQuests.Count == 0)
			{
				return !LevelsStorage.Instance.IsEpisodeCompleted(packNum);
			}
			
			foreach (var item in currentQuests)
			{
				if (!item.IsCompleted)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	private bool HasUncompletedPack()
	{
		return type == PieceType.Pack && !LevelsStorage.Instance.IsEpisodeCompleted(packNum);
	}
	
	private void SetBonusLevelExplored()
    {
        mark.SetActive(true);
        bonusObject.SetActive(false);
        foundedObject.SetActive(false);
        BrightON(false);
        onClick = new Action(OnClickAction);
    }
    
    private void SetQuestLevelExplored()
    {
        mark.SetActive(false);
        bonusObject.SetActive(true);
        foundedObject.SetActive(false);
        BrightON(false);
        onClick = new Action(OnClickAction);
    }

    public void SetExplored()
    {
        mark.SetActive(false);
        bonusObject.SetActive(false);
        foundedObject.SetActive(true);
        BrightON(false);
        onClick = new Action(OnClickAction);
		
		if (type == PieceType.Pack)
		{
			SetPackIcon();
		}
    }
    
    public void AnimateActivePackPiece()
    {
        LeanTween.alpha(foundedObject, 1f, 0f);
        // While _offColor is 0, the color tween's target equals the 0.9 gray it starts from; the
        // visible pulse comes from BrightON.
        foundedSprite.color = new Color(0.9f, 0.9f, 0.9f);
        LeanTween.color(foundedObject, new Color(foundedSprite.color.r + _offColor, foundedSprite.color.g + _offColor, foundedSprite.color.b + _offColor), 0.5f)
	                    .setLoopPingPong().setEase(LeanTweenType.easeOutQuad);
        BrightON(true);
    }
    
    private void SetPackIcon()
    {
        if (!HasUncompletedPack())
        {
            // A finished pack is dimmed, shrunk and raised by 0.3. The offsets add to the current
            // position, so they are applied only on the first call.
            foundedSprite.color = new Color(0.6f, 0.6f, 0.6f);
            foundedObject.transform.localScale = new Vector2(0.6f, 0.6f);
            foundedObjectBright.transform.localScale = new Vector2(0.6f, 0.6f);
            if (!packIconRaised)
            {
                foundedObject.transform.localPosition += new Vector3(0f, 0.3f, 0f);
                foundedObjectBright.transform.localPosition += new Vector3(0f, 0.3f, 0f);
                packIconRaised = true;
            }
            // Stars are placed 0.3 left of and 0.5 below the raised, shrunk icon.
            _stars.transform.localPosition = foundedObject.transform.localPosition - new Vector3(0.3f, 0.5f, 0f);
        }
        else
        {
            AnimateActivePackPiece();
        }
    }

    private void SetUtilized()
    {
        mark.SetActive(false);
        bonusObject.SetActive(false);
        foundedObject.SetActive(false);
        BrightON(false);
        // With no handler, the press animation still plays but nothing follows. OnPointerDown
        // already ignores Utilized pieces.
        onClick = null;
    }

    public void OnPointerDown(PointerEventData eventData) 
    {
        if (State != AddContentState.Utilized)
        {
            OnClick();
        }
    }

    public void OnClick()
    {
        // The piece scales to 97% and back, 0.1 s each way, and only then runs the click handler.
        LeanTween.scale(gameObject, gameObject.transform.localScale * 0.97f, 0.1f).setLoopPingPong(1).setOnComplete(OnClickAfterAnimation);
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        
        if (pieceBright.gameObject.activeSelf)
        {
            pieceBright.gameObject.SetActive(false);
        }
    }

    public void OnClickAfterAnimation()
    {
		if (onClick != null)
		{
			onClick();
			
			// A click that runs while the map tutorial is visible counts as finishing that
			// tutorial.
			if (MapWindow.Instance._tutorialMap.gameObject.activeSelf)
			{
				GameStateManager.Instance.OpenAfterBonusTutorial = true;
				MapWindow.Instance._tutorialMap.ClearAll();
				MapWindow.Instance._tutorialMap.Hide();
				AnalyticsController.Instance.RegisterTutorialCompleted("Map");
			}
		}
    }

    private void ShowInfoPanel()
    {
		// Rewarded-video pieces are never marked PopupShown, so they stay ShownOnMap and keep
		// opening this panel. For other types, UpdateState swaps onClick to OnClickAction for the
		// next click.
		if (type != PieceType.RewardedVideo)
        {
            PopupShown = true;
            UpdateState();
        }
        
		if (type == PieceType.Pack)
		{
			MapWindow.Instance.mapOpenedPanel.Show(this, packNum);
		}
        else if (type == PieceType.Quest)
		{
			MapWindow.Instance.bonusLevelPopup.ShowQuest(this, packNum);
		}
		else if (type == PieceType.Totems)
		{
			MapWindow.Instance.OnTotemsButtonClick();
			MapWindow.Instance.ActivateSpinsCountText();
		}
		else if (HasUnfinishedBonusLevel())
		{
			MapWindow.Instance.bonusLevelPopup.ShowBonus(this);
		}
		else
		{
			MapWindow.Instance.advancedInfoPopup.Show(this);
		}
    }
    
    private void OnClickAction()
    {
        switch (type)
        {
            case PieceType.Pack:
            case PieceType.Quest:
                // The episode is selected before the camera moves, so whatever the camera
                // animation opens can use it.
                GameStateManager.Instance.SelectedEpisode = packNum;
                MapWindow.Instance.PlayCameraAnimation(CameraPoint);
                break;
            case PieceType.Totems:
                MapWindow.Instance.PlayCameraAnimation(CameraPoint, true);
                break;
            case PieceType.RewardedVideo:
            case PieceType.Bonus:
				if (HasUnfinishedBonusLevel())
				{
					MapWindow.Instance.bonusLevelPopup.ShowBonus(this);
				}
				else
				{
					MapWindow.Instance.advancedInfoPopup.Show(this);
				}
				break;
            case PieceType.GameEnd:
                MapWindow.Instance.advancedInfoPopup.Show(this);
                break;
            default:
                break;
        }
    }

    public void SetVideoImage(bool available)
    {
        // Both video methods require a VideoIconMap component on the found object.
        foundedObject.GetComponent<VideoIconMap>().SetVideoAvailable(available);
    }

    public void AnimateCoinsAfterVideo()
    {
        foundedObject.GetComponent<VideoIconMap>().AnimateCoins();
    }
}
