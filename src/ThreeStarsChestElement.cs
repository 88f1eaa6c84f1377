/*
 * The final chest tile of an episode. It shows how many stars the episode's non-hidden levels have
 * earned as a count and as three fillable star images. When the average reaches three stars and
 * the chest is still unclaimed, it plays the chest opening and shows its popup. The linked map
 * piece uses the same PlayerPrefs states as MapElement and ends in the Map scene. FillStars must
 * run before any star check, because CheckForThreeStars reads completedStars.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using BraviNor;


public class ThreeStarsChestElement : ScrollElement {
    [SerializeField]
    private Image[] stars = new Image[3];
    [SerializeField]
    private Image pieceImage;
    [SerializeField]
    private Image lockImage;
    [SerializeField]
    private GameObject closedChest;
    [SerializeField]
    private GameObject openChest;
    [SerializeField]
    private GameObject openAnimation;
    [SerializeField]
    private GameObject openChestContent;
    [SerializeField]
    private Text starsCount;

    private float completedStars;
    private string chestId = string.Empty;
    private string pieceId = string.Empty;
    private const float ANIM_TIME = 0.3f;

    public const string ChestIdPrefix = "FinalChest_Epi";
    
	public void Start() {
		// SetPieceId must already have run, because the checks below read pieceId.
		chestId = ChestIdPrefix + LevelsWindow.Instance._selectedEpisode;
		FillStars();

		// A piece found but not yet received locks the screen and opens after 0.8 s. Otherwise a
		// received piece's image is hidden, and the chest check runs after 0.8 s, with its result
		// unused.
		if (JustFound()) {
			ScreenLock.Instance.Activate(false);
			Invoke("OnOpen", 0.8f);
		}
		else {
			HideMapImage();
			Invoke("CheckForThreeStars", 0.8f);
		}
	}

	private void HideMapImage() {
		// The piece and lock images are hidden only once the piece is Received.
		if (PlayerPrefs.GetInt("MapPieceState_" + pieceId, 0) < AddContentState.Received.GetHashCode()) {
			return;
		}

		pieceImage.gameObject.SetActive(false);
		lockImage.gameObject.SetActive(false);
	}

	public void SetPieceId(string id) {
		pieceId = id;
	}

	protected override bool JustFound() {
		int state = PlayerPrefs.GetInt("MapPieceState_" + pieceId, 0);
		// This is true only between Found and Received, so a received piece is not opened again.
		return state >= AddContentState.Found.GetHashCode() && state < AddContentState.Received.GetHashCode();
	}
	
	protected override void OnOpen() {
		// When the chest opens now, the piece follows through AnimChestEnd. Otherwise, the
		// stars-chest tutorial plays first if its PlayerPrefs flag is still 0, and the piece
		// animation runs after it.
		if(!CheckForThreeStars()) {
			if(PlayerPrefs.GetInt("TutorialType" + TutorialType.StarsChest, 0) == 0) {
				LevelsWindow.Instance._tutorialThreeStarsChest.Show(AnimPiece);
			}
			else {
				AnimPiece();
			}
		}
	}

	protected override void OnClick() {
		AnimPieceEnd();
	}

	public void SetInteractable() {
		interactable = true;
		lockImage.gameObject.SetActive(false);
	}

	private bool CheckForThreeStars() {
		// completedStars is the average stars per non-hidden level, so 3.0 means every level has
		// three stars. A chest already recorded as claimed never opens twice.
		if(completedStars < 3.0f || LevelsStorage.Instance.GetThreeStarsChestGot(LevelsWindow.Instance._selectedEpisode)) {
			return false;
		}
		
		AnimChest();
		return true;
	}

	private void AnimChest() {
		// The end handler is registered before the animation object is activated.
		openAnimation.GetComponent<AnimationCustomEnd>().SetHandler(AnimChestEnd);
		openAnimation.SetActive(true);
		Singleton<AudioController>.Instance.PlaySound(SoundType.Success);
		closedChest.SetActive(false);
		openChest.SetActive(true);
	}

	private void AnimChestEnd() {
		// The claim is recorded before the popup shows. The popup then runs AnimPiece as its
		// follow-up, and the piece and lock move up 40 units after 0.5 s.
		LevelsStorage.Instance.SetThreeStarsChestGot(LevelsWindow.Instance._selectedEpisode);
		ScreenLock.Instance.Deactivate();

		LevelsWindow.Instance.advancedInfoPopup.ShowForThreeStarsChest(chestId, AnimPiece);
		openAnimation.SetActive(false);
		openChestContent.SetActive(false);
		Invoke("MovePieceUp", 0.5f);
	}

	private void MovePieceUp() {
		pieceImage.rectTransform.anchoredPosition += new Vector2(0.0f, 40.0f);
		lockImage.rectTransform.anchoredPosition += new Vector2(0.0f, 40.0f);
	}

	private void AnimPiece() {
		// A piece already shown as unlocked goes straight to the Map scene. Otherwise its chain
		// breaks, ShownInLevels is saved, and the piece flies off 0.8 s later.
		if (PlayerPrefs.GetInt("MapPieceState_" + pieceId) >= AddContentState.ShownInLevels.GetHashCode()) {
			WindowManager.Instance.LoadSceneWithFade("Map");
		}
		else {
			ScreenLock.Instance.Activate(false);
			LevelsWindow.Instance.SetChainBurst(new Vector2(lockImage.transform.position.x, lockImage.transform.position.y + 1.0f));
			lockImage.gameObject.SetActive(false);
			SetInteractable();

			PlayerPrefs.SetInt("MapPieceState_" + pieceId, AddContentState.ShownInLevels.GetHashCode());
			Singleton<AudioController>.Instance.PlaySound(SoundType.ChainBreak);
			Invoke("AnimPieceEnd", 0.8f);
		}
	}

	private void AnimPieceEnd() {
		// Marked Received before the scene loads. The Map scene then loads in the background and
		// activates only after the 0.9 s fly-up and the screen fade.
		PlayerPrefs.SetInt("MapPieceState_" + pieceId, AddContentState.Received.GetHashCode());

		var loading = SceneManager.LoadSceneAsync("Map");
		loading.allowSceneActivation = false;
		
		LeanTween.moveY (pieceImage.rectTransform, 500f, ANIM_TIME * 3f).setEase (LeanTweenType.easeInCubic).setOnComplete (() => {
			ScreenLock.Instance.FadeScreen(()=>{
				ScreenLock.Instance.Deactivate();
				GameStateManager.Instance.showPackPopup = true;
				ScreenLock.Instance.Deactivate();
				loading.allowSceneActivation = true;
				WindowManager.Instance.SetCurrentWindow (WindowName.MAP_WINDOW);
			});
		});
	}

	private void FillStars() {
		var episode = LevelsWindow.Instance._selectedEpisode;
		// Sums stars only over non-hidden levels, matching the non-hidden level count used below.
		var gainedStars = Enumerable.Range(0, LevelsStorage.Instance.LevelCount(episode)).Where(i => !LevelsStorage.Instance.GetLevelAddInfo(episode, i).Hidden).Sum(i => LevelsStorage.Instance.GetStarsByIndex(episode, i));
		var levelCount = LevelsStorage.Instance.LevelCountNoHidden(episode);
		starsCount.text = string.Format("{0}/{1}", gainedStars, levelCount*3);
		
		// Example: 24 stars over 10 levels shows "24/30" and gives 2.4. Stars 0 and 1 fill
		// completely, and star 2 gets 0.3 + 0.4 × 0.4 = 0.46.
		completedStars = (float)gainedStars / levelCount;
		var starsFilled = (int)completedStars;

		for (int i = 0; i < starsFilled; ++i) {
			stars[i].fillAmount = 1.0f;
		}
		
		if (starsFilled < 3) {
			float part = completedStars - starsFilled;
			
			if (part > 0.0f) {
				// A partial star fills between 0.3 and 0.7, so any progress at all shows at least
				// 30%.
				stars[starsFilled].fillAmount = 0.3f + part * 0.4f;
			}
		}
	}
}
