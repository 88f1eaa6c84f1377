using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BraviNor;
using static BraviNor.PlatformUtils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Random = UnityEngine.Random;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it always refers to the most recently awakened GameManager;
    /// AddChipsToTrayForTutorial also goes through it.
    /// </summary>
    public static GameManager Instance;
    public ObjectsPool pool;
    /// <summary>
    /// Multiplies a tray slot position in UpdateBonusScoreTray to place the score popup.
    /// </summary>
    private float SPRITE_LAYER_SCALE = 0.64f;
    /// <summary>
    /// Once _bonusHits reaches this value, the score popup sits exactly at the given position;
    /// below it, both coordinates are scaled by 1.25.
    /// </summary>
    private const int MIN_HIT_COUNT = 3;
    public GameObject GameField;
    public Transform TrayTransform;
    public Transform ChipsParentTransform;
    public GameObject ChipsHint;
    public GameObject TailPrefab;
    public GameObject GoTextPrefab;
    public GameObject BlockPanel;
    public GameObject GameFieldBlockPanel;
    public GameObject TopPanel;
    public GameObject ModalWindowsParent;
    public GameObject CanvasHintsParent;
    public CrackAnimator crackAnim;
    public ScreenShaker shaker;
    private Level _level;
    private Tray _tray;
    /// <summary>
    /// Tile id to chip, for chips on the field and in the tray alike; an entry is removed whenever
    /// its chip object is handed back to the pool, so ids can have gaps.
    /// </summary>
    private IDictionary<int, ChipBehavior> _chips;
    /// <summary>
    /// Score for the next match; GetBonusScore raises it by FAST_BONUS_SCORE for each quick
    /// follow-up match and sets it back to DEFAULT_BONUS_SCORE after a pause.
    /// </summary>
    private int _currentBonusScore;
    /// <summary>
    /// Set through SetFinishedGameHandler and called with the win flag at the end of
    /// ShowLevelCompleteWindow; when it is null the level ends silently.
    /// </summary>
    private Action<bool> _finishedGameHandler;
    private int _episodeIndex;
    private int _levelIndex;
    private string _levelId;
    /// <summary>
    /// Seconds the "go" text stays up before the board becomes tappable; only used when the appear
    /// effect is not skipped.
    /// </summary>
    private float START_GAME_DELAY = 1.6f;
    private float SHOW_LEVEL_COMPLETE_DELAY = 1f;
    public float ScoreTextEffectOffset = 40f;
    private int DEFAULT_BONUS_SCORE = 200;
    private int FAST_BONUS_SCORE = 200;
    /// <summary>
    /// Window in seconds for a combo: matches at 10.0 s and 12.5 s are 2.5 s apart, less than 3, so
    /// the second one counts as a follow-up.
    /// </summary>
    public float TimeBeforeResetBonusScore = 3f;
    /// <summary>
    /// Number of chips still flying back to the field after a reverse; GameFieldBlockPanel stays
    /// active until it drops to zero.
    /// </summary>
    private int _amountMovedChipsFromTray;
    /// <summary>
    /// Time of the last scored match. StartGame sets it to minus the reset window, so the first
    /// match of a level is never counted as a combo.
    /// </summary>
    private float _addScoreLastTime;
    /// <summary>
    /// Tray item id to chip for every chip still in flight towards the tray; Update retargets these
    /// and HasMovingChips reads its size.
    /// </summary>
    private Dictionary<int, ChipBehavior> _movingToTrayChips = new Dictionary<int, ChipBehavior>();
    /// <summary>
    /// Chameleon chips still on the field; rebuilt by FillChameleonChips and trimmed after every
    /// user move.
    /// </summary>
    private List<ChipBehavior> chameleons = new List<ChipBehavior>();
    /// <summary>
    /// Each chameleon (key) maps to the chameleon whose current type it will take next;
    /// MakeChameleonsPairs keeps the values distinct.
    /// </summary>
    private Dictionary<ChipBehavior, ChipBehavior> chameleonPairs = new Dictionary<ChipBehavior, ChipBehavior>();
    /// <summary>
    /// Cycles 0, 1, 2 across magnet clones and is passed to CloneStartMove for each one.
    /// </summary>
    int ClonePosNum = 0;
    /// <summary>
    /// Booster counters for the current level, zeroed by ResetAnalyticsValues after each load and
    /// reported by CompleteLevel; usedContinue is not incremented anywhere here.
    /// </summary>
    [HideInInspector]
    public int usedMagnets = 0;
    [HideInInspector]
    public int usedRevs = 0;
    [HideInInspector]
    public int usedHammers = 0;
    [HideInInspector]
    public int usedShuffles = 0;
    [HideInInspector]
    public int usedContinue = 0;

    /// <summary>
    /// World origin of cell (0, 0) on an even layer; GetPosition adds OFFSET_X/OFFSET_Y per cell
    /// and the ODD_ values on odd layers.
    /// </summary>
    private const float POS_ZERO_X = -7.12f;
    private const float POS_ZERO_Y = 2.88f;
    /// <summary>
    /// Tray layout values are not const because SetMinTrayCoords swaps in a more compact set.
    /// </summary>
    private float TRAY_POS_ZERO_X = -4.23f;
    private float TRAY_POS_ZERO_Y = 3.95f;
    private const float OFFSET_X = 1.3036f;
    private const float OFFSET_Y = -1.31f;
    /// <summary>
    /// Added to y per layer index, so each higher layer sits slightly higher on screen.
    /// </summary>
    private const float LAYER_OFFSET = 0.04f;
    private float TRAY_OFFSET_X = 1.426f;
    private const float ODD_X = 0.64f;
    private const float ODD_Y = -0.64f;
    private Vector3 TRAY_SCALE = new Vector3(0.52725f, 0.52725f, 1);
    private Vector3 BASE_SCALE = new Vector3(0.555f, 0.555f, 1);

    /// <summary>
    /// Frame pacing for the chip appear effect; starts at -1 and is never set back to -1, so the
    /// first-branch yield in StartLoadLevel only happens once in this component's lifetime.
    /// </summary>
    private int _skipedFramesLeft = -1;
    /// <summary>
    /// Held true while OnChipMoveEnd settles a landed chip; OnReverse refuses to run while it is
    /// set.
    /// </summary>
    private bool _hintFuncLock;
    /// <summary>
    /// Set once a win or loss is being shown; the booster entry points and the end-of-move loss
    /// check return early when it is true.
    /// </summary>
    private bool _levelFinished;

    /// <summary>
    /// Length of the current combo; 1 for a lone match, and passed to the score popup.
    /// </summary>
    private int _bonusHits = 1;
    /// <summary>
    /// Chips changed by DisableChipsForHammer or DisableChipsForMagnet, kept so EnableDisabledChips
    /// can undo exactly those changes.
    /// </summary>
    private List<ChipBehavior> chipsToDisable = new List<ChipBehavior>();
    private List<ChipBehavior> chipsToHighlight = new List<ChipBehavior>();
    
    /// <summary>
    /// Working lists for Shuffle: tempChips holds the shuffle candidates, chipsToSwap the ones
    /// still free for random swaps, and replacementPairs the forced swaps applied after the random
    /// rounds.
    /// </summary>
    private List<ChipBehavior> tempChips = new List<ChipBehavior>();
    private List<ChipBehavior> chipsToSwap = new List<ChipBehavior>();
    /// <summary>
    /// True from the moment a three-magnet effect starts until its callback runs, so the several
    /// clones of one magnet use trigger a single effect.
    /// </summary>
    private bool calledEffect = false;
    private Dictionary<ChipBehavior, ChipBehavior> replacementPairs = new Dictionary<ChipBehavior, ChipBehavior>();

    #region Events
		
    /// <summary>
    /// Raised only for taps made by the user, not for linked partners or programmatic adds.
    /// </summary>
    public event Action<ChipBehavior> OnChipClick;
    /// <summary>
    /// Raised when a user-tapped chip lands in the tray; Awake subscribes UpdateChameleons to it.
    /// </summary>
    public event Action<ChipBehavior> OnChipEndMove;
    /// <summary>
    /// Raised from the three-magnet effect's finish callback through OnRemoveGroupFromTray.
    /// </summary>
    public event Action OnRemoveGroup;
    #endregion

    #region Properties

    public Level Level
    {
        get { return _level; }
    }

    public Tray Tray
    {
        get { return _tray; }
    }

    public IDictionary<int, ChipBehavior> GetChips
    {
        get { return _chips; }
    }

    public int EpisodeIndex
    {
        get { return _episodeIndex; }
    }

    public int LevelIndex
    {
        get { return _levelIndex; }
    }
		
    public string LevelId
    {
        get { return _levelId; }
    }
		
    /// <summary>
    /// Captured only on a usual start, so after StartNextLevel moves through further levels,
    /// Restart still returns to the level the run began on.
    /// </summary>
    public string StartLevelId { get; private set; }

    /// <summary>
    /// Update does nothing until this is true; StartLoadLevel sets it once the board is built and
    /// tappable.
    /// </summary>
    public bool GameStarted { get; set; }
    /// <summary>
    /// Turns true on the first user tap or shuffle of a level and is reset only on a usual start.
    /// </summary>
    public bool MadeMove { get; private set; }
    
    public bool HasMovingChips {
        get { return _movingToTrayChips.Count > 0; }
    }

    #endregion

    #region Unity methods

    /// <summary>
    /// Runs before Start, so the tray exists and the chameleon handler is subscribed before any
    /// level loads.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        GameStarted = false;
        _currentBonusScore = DEFAULT_BONUS_SCORE;
        _tray = new Tray();
        OnChipEndMove += UpdateChameleons;
    }

    /// <summary>
    /// Episode choice has a fixed priority: the bonus episode first, then the totem episode, then
    /// the episode the player selected.
    /// </summary>
    private IEnumerator Start()
    {
        if (GameStateManager.Instance.isBonusEpisode)
            _episodeIndex = LevelsStorage.BonusEpisodeNum;
        else if (GameStateManager.Instance.isTotemEpisode)
            _episodeIndex = LevelsStorage.TotemEpisodeNum;
        else
            _episodeIndex = GameStateManager.Instance.SelectedEpisode;
        _levelIndex = GameStateManager.Instance.SelectedLevel;

        yield return StartCoroutine(StartGame(true));
    }
		
    /// <summary>
    /// Shared by the first load, Restart and StartNextLevel; usualStart false is used only by
    /// StartNextLevel.
    /// </summary>
    private IEnumerator StartGame(bool usualStart = true)
    {
        // With the last score time at minus the window, timeSinceLevelLoad minus it is at least
        // the window, so the first match starts a fresh combo.
        _addScoreLastTime = -TimeBeforeResetBonusScore;

        _levelFinished = false;
        Resources.UnloadUnusedAssets();
			
        if (IsNextLevelHidden())
            crackAnim.gameObject.SetActive(true);

        // Active children of both the field and the tray are gathered into one list first, so no
        // pool call runs while the child transforms are being enumerated.
        List<GameObject> goToPool = new List<GameObject>();
        foreach (Transform chip in ChipsParentTransform)
        {
            if (chip.gameObject.activeSelf)
            {
                goToPool.Add(chip.gameObject);
            }
        }
			
        foreach (Transform trayChip in TrayTransform)
        {
            if (trayChip.gameObject.activeSelf)
            {
                goToPool.Add(trayChip.gameObject);
            }
        }
        foreach (GameObject chip in goToPool)
        {
            pool.ReturnObjectToPool(chip);
        }

        // Blocks input with BlockPanel and clears the tray before the new chips are made.
        PrepareGame();
			
        // A fresh dictionary drops every entry from the previous level; their objects were already
        // handed to the pool above.
        _chips = new Dictionary<int, ChipBehavior>();

        _levelId = LevelsStorage.Instance.GetLevelId(_episodeIndex, _levelIndex);

        // On a next-level start MadeMove, GameStarted, the deadline and StartLevelId are left as
        // they were.
        if (usualStart)
        {
            MadeMove = false;
            GameStarted = false;

            GameWindow.Instance.CancelDeadline(true);
            GameWindow.Instance.UpdateAppearance();

            StartLevelId = _levelId;
        }
        // The board only loads here when no offer is available or completed; otherwise nothing
        // loads until StartLoadingCoroutine is called.
        if (!GameWindow.Instance.CheckForOfferAvailable() && !GameWindow.Instance.CheckForOfferCompleted())
        {
            StartLoadingCoroutine();
        }
		
        yield return null;
    }

    public void StartLoadingCoroutine()
    {
        StartCoroutine(StartLoadLevel());
    }

    /// <summary>
    /// Создает все объектфишек на игровом поле
    /// </summary>
    private IEnumerator StartLoadLevel()
    {
        // Reaching this specific level id registers for notifications and stores the PlayerPrefs
        // flag, every time that level loads.
        if (_levelId == "epi0_lev7")
        {
            Notifications.RegisterForNotifications();
            PlayerPrefs.SetInt("RegisteredForNotif", 1);
        }
        
        // A null level id leaves the board empty and GameStarted false.
        if (_levelId != null)
        {
            _level = new Level(_levelId);
            // Tray blockers come from the level parameters; the GameWindow shows them unless this
            // level runs the tray-blocker tutorial.
            _tray.TrayBlockers = _level.Params.TrayBlockers;
            
            if (!TutorialController.Instance.IsTrayBlockerTutorial(_levelId))
                GameWindow.Instance.SetTrayBlockers(_tray.TrayBlockers);
            var generator = new LevelGenerator(_level);
            generator.Generate(false, false);

            Resizer.Instance.AlignField();

            // The appear effect is skipped when the tutorial asks for it or when the level itself
            // is marked hidden.
            bool skipChipAppearEffect = TutorialController.Instance.CheckSkipAppearEffect();
            if (LevelsStorage.Instance.GetLevelAddInfo (_levelId).Hidden)
            {
                skipChipAppearEffect = true;
            }

            // The listener captures the local flag, so tapping the block panel mid-spawn stops the
            // per-chip frame waits for the remaining chips and skips the "go" text, and also stops
            // the looped sound.
            BlockPanel.GetComponent<Button>().onClick.RemoveAllListeners();
            BlockPanel.GetComponent<Button>().onClick.AddListener(() =>
            {
                skipChipAppearEffect = true;
                AudioController.Instance.StopLooped(SoundType.GemsFlyStart);
            });
            if (!skipChipAppearEffect)
                Resizer.Instance.DiminishChips(true);
            AudioController.Instance.PlayLooped(SoundType.GemsFlyStart);
					
            // Ids run across layers in order: if layer 0 has 10 chips they get 0 to 9, and layer 1
            // starts at 10. Other lookups use these ids as tray item ids.
            int tileId = 0;
            for (int layerIndex = 0; layerIndex < _level.Layers.Count; layerIndex++)
            {
                foreach (Chip chip in _level.Layers[layerIndex].Chips)
                {
                    GameObject chipObject = pool.GetObjectFromPool("Chips", Vector3.zero, Quaternion.identity);
                    chipObject.transform.SetParent(ChipsParentTransform, false);
                    ChipBehavior chipComponent = chipObject.GetComponent<ChipBehavior>();
                    chipComponent.Init(chip, tileId, layerIndex);
                    _chips.Add(tileId, chipComponent);

                    if (!skipChipAppearEffect)
                    {
                        // Pacing: the first chip waits one frame; after that each wait is followed
                        // by skipping deltaTime / 0.035 chips, truncated. With deltaTime 0.1 that
                        // is 2, so two chips spawn without waiting, then the next waits again;
                        // with deltaTime 0.016 it is 0 and every chip waits a frame.
                        if (_skipedFramesLeft < 0)
                        {
                            _skipedFramesLeft = 0;
                            yield return new WaitForEndOfFrame();
                        }
                        else if (_skipedFramesLeft == 0)
                        {
                            int skipFramesAmount = (int)(Time.deltaTime / 0.035f);
                            _skipedFramesLeft = skipFramesAmount;
                            yield return new WaitForEndOfFrame();
                        }
                        else if (_skipedFramesLeft > 0)
                        {
                            _skipedFramesLeft--;
                        }
                        else
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }

                    tileId++;
                }
            }

            // Runs after every chip exists, because pairing needs the full set of chameleons.
            FillChameleonChips();
            
            Resizer.Instance.EnlargeChips();
            AudioController.Instance.StopLooped(SoundType.GemsFlyStart);

            // Availability is computed with interactable false, so nothing can be tapped during
            // the "go" text; the loop below enables only available chips.
            UpdateGameFieldChips(false);

            // The "go" text is instantiated rather than pooled and placed first under the modal
            // parent so it draws behind other modal windows.
            if (!skipChipAppearEffect)
            {
                yield return new WaitForSeconds(0.3f);
                GameObject go = Instantiate(GoTextPrefab);
                go.transform.SetParent(ModalWindowsParent.transform, false);
                go.transform.SetAsFirstSibling();
                yield return new WaitForSeconds(START_GAME_DELAY);
            }

            BlockPanel.SetActive(false);
            // The field mask is only needed while chips fly in and is switched off for play.
            GameField.GetComponent<RectMask2D>().enabled = false;

            foreach (var chip in _chips)
            {
                if (chip.Value.IsAvailable)
                    chip.Value.SetInteractable(true);
            }

            if (AdsController.Instance.AdsEnabled)
                AdsController.Instance.CacheFSAd(this.Level.Id);
            GameStarted = true;

            PlayerPrefs.SetInt("EditorMode", 0);

            // Counters are cleared only after a successful load, so a load that stops at a null id
            // leaves them untouched.
            ResetAnalyticsValues();
        }
    }

    /// <summary>
    /// Collects every chameleon on the new board and builds the first pairing.
    /// </summary>
    private void FillChameleonChips()
    {
        chameleons.Clear();
        foreach (var pair in _chips)
        {
            if (pair.Value.Chip.Chameleon)
                chameleons.Add(pair.Value);
        }
        MakeChameleonsPairs();
    }

    /// <summary>
    /// Runs after each user move. Chameleons now in the tray, the chip just moved, and chips no
    /// longer in _chips are dropped and their pairing links are rejoined by RestorePairs. With none
    /// left there is nothing to do; with one left it has no partner and its chameleon data is
    /// switched off. Otherwise every remaining chameleon takes its next type and a new pairing is
    /// drawn.
    /// </summary>
    private void UpdateChameleons(ChipBehavior clickedChipBehavior)
    {
        var toRemove = chameleons.FindAll(chip => chip.InsideTray || chip == clickedChipBehavior || !_chips.Values.Contains(chip));
        foreach (var chip in toRemove)
        {
            chip.SetChameleonData(false);
            chameleons.Remove(chip);
            RestorePairs(chip);
        }
        if (chameleons.Count == 0)
            return;
        if (chameleons.Count == 1)
        {
            chameleons.First().SetChameleonData(false);
            return;
        }
        UpdateChameleonsNextChip();
        chameleons.ForEach(c => c.ApplyNextChipType(LevelId));
        MakeChameleonsPairs();
    }

    /// <summary>
    /// Draws a one-to-one pairing: each chameleon takes a partner from availableRights, which loses
    /// that partner, so each chameleon is some other one's partner exactly once. Preference is a
    /// partner of a different type, then any other chip, then whatever remains, possibly itself.
    /// One partner is removed per chameleon, so the pool is never empty inside the loop. Example
    /// with A and B red and C blue: A must take C; B finds no other type left among A and B and
    /// takes A; C takes B of another type.
    /// </summary>
    private void MakeChameleonsPairs()
    {
        chameleonPairs.Clear();

        var availableRights = new List<ChipBehavior>(chameleons);
        // каждый может превратиться только в один тип
        // если все одного типа, то — во что-то, но не в себя
        foreach (var chameleonChip in chameleons)
	    {
            var candidates = availableRights.Where(c => c.Chip.Type != chameleonChip.Chip.Type && c != chameleonChip);
            if (candidates.Count() == 0)
            {
                candidates = availableRights.Where(c => c != chameleonChip);
            }
            if (candidates.Count() == 0)
            {
                candidates = availableRights;
            }
            int rndIndex = 0;
            if (candidates.Count() > 1)
            {
                rndIndex = UnityEngine.Random.Range(0, candidates.Count());
            }
            var rightSide = candidates.ToList()[rndIndex];
            chameleonPairs.Add(chameleonChip, rightSide);
            availableRights.Remove(rightSide);
	    }
        // Shows each chameleon the type it will turn into after the next user move.
        UpdateChameleonsNextChip();
    }
    //при отмене удаления, возвращаем
    private void RestorePairs(ChipBehavior trayChip, bool updateAppear = false)
    {
        var correspondingChip = chameleonPairs[trayChip];
        var newLeft = chameleonPairs.Keys.Where(k => chameleonPairs[k] == trayChip).First();
        chameleonPairs.Remove(newLeft);
        chameleonPairs.Remove(trayChip);
        chameleonPairs.Add(newLeft, correspondingChip);
        if (updateAppear)
            UpdateChameleonsNextChip();
    }

    /// <summary>
    /// Pushes each partner's current type to its chameleon as the upcoming type.
    /// </summary>
    private void UpdateChameleonsNextChip()
    {
        foreach (var pair in chameleonPairs)
        {
            pair.Key.SetNextChipType(pair.Value.Chip.Type, LevelId);
        }
    }

    /// <summary>
    /// Подготовка выполняется перед стартом новой игры
    /// </summary>
    private void PrepareGame()
    {
        BlockPanel.SetActive(true);

        Tray.Clear();

        GameField.GetComponent<RectMask2D>().enabled = true;
    }

    /// <summary>
    /// Two passes each frame while the level runs, one for chips still flying and one for chips
    /// already in the tray.
    /// </summary>
    private void Update()
    {
        if (!GameStarted)
        {
            return;
        }

        //movedItem.Key = id
        //movedItem.Value = chipBehavior
        // для всех фишек, что движутся в трей
        //   но уже находятся внутри трея
        //   сдвигают свой ордер
        foreach (var movedItem in _movingToTrayChips)
        {
            var current = _tray.Tiles.FirstOrDefault(t => t.Id == movedItem.Key);
            if (current != null)
            {
                movedItem.Value.ChipMove.SetTargetPosition(GetPositionInTray(current.Order));
                current.MovedFrom = -1;
            }
        }

        // A landed, visible tray chip whose item was shifted (MovedFrom at or above 0) slides at
        // 20 units a second to its slot; once the squared distance is within 0.001, about 0.032
        // units, the shift is marked done.
        foreach (var tile in _tray.Tiles)
        {
            ChipBehavior chip = null;
            if (_chips.TryGetValue(tile.Id, out chip) && chip.InsideTray && tile.MovedFrom >= 0 && tile.Visible)
            {
                chip.OrderInTray = tile.Order;
                var position = GetPositionInTray(tile.Order);
                var distance = (chip.transform.localPosition - position).sqrMagnitude;
                if (distance > 0.001f)
                {
                    chip.transform.localPosition = Vector3.MoveTowards(chip.transform.localPosition, position, Time.deltaTime * 20);
                    distance = (chip.transform.localPosition - position).sqrMagnitude;
                }
                else
                {
                    tile.MovedFrom = -1;
                }
            }
        }
    }

    #endregion

    #region Bonuses
    #region loseGame Bonuses

    /// <summary>
    /// Continue-game clear: removes a configured number of groups from the tray and field at once;
    /// does nothing after the level ended or with an empty tray.
    /// </summary>
    public void OnLoseRemove()
    {
        if (_levelFinished || _tray.Count == 0)
        {
            return;
        }

        var removedTrayChips = new List<Tray.TrayItem>();
        var removedLackingChips = new Dictionary<Chip, int>();
        var removedLinkedChips = new Dictionary<Chip, int>();

        RemoveGroups(ServerConfig.Instance.Config.Common.ContinueGameClearChips, removedTrayChips, removedLackingChips, removedLinkedChips);

        // The lock is held while the groups are removed.
        ScreenLock.Instance.Activate(false);

        foreach (var trayChip in removedTrayChips)
        {
            _tray.RemoveChip(trayChip);
            ChipBehavior chipBehavior = null;
            if (_chips.TryGetValue(trayChip.Id, out chipBehavior))
            {
                ShowChipDisappear(chipBehavior.gameObject.transform.position);
                ShowChipBoom(chipBehavior.gameObject.transform.position);
                pool.ReturnObjectToPool(chipBehavior.gameObject);
                _chips.Remove(chipBehavior.Id);
            }
        }

        // The disappear effect plays for every chosen field chip, but the boom and recycling only
        // happen when the Level model removal succeeds and a matching ChipBehavior exists.
        foreach (var chip in removedLackingChips)
        {
            Vector3 effectPos = GetPosition(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
            ShowChipDisappear(effectPos);

            if (_level.RemoveChip(chip.Key, chip.Value))
            {
                ChipBehavior chipBehavior = GetChipBehavior(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
                if (chipBehavior != null)
                {
                    ShowChipBoom(effectPos);
                    pool.ReturnObjectToPool(chipBehavior.gameObject);
                    _chips.Remove(chipBehavior.Id);
                }
            }
        }

        // Partners of removed linked chips stay on the field and are unlocked.
        foreach (var chip in removedLinkedChips)
        {
            ChipBehavior chipBehavior = GetChipBehavior(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
            if (chipBehavior != null)
            {
                _level.GetLinkedChip(chip.Key, chip.Value);
                chipBehavior.SetUnlocked(true);
            }
        }

        // Chips under removed ones may have become free, so availability is recomputed before
        // scoring.
        UpdateGameFieldChips();

        // Slot -1 places the score popup over tray slot 3 and scores one match, continuing a combo
        // if recent.
        UpdateBonusScoreTray(-1);

        Resizer.Instance.EnlargeChips();
        ScreenLock.Instance.Deactivate();
        // Removing any gold chip counts as a win, just like clearing both board and tray.
        if (IsWin() || removedTrayChips.Exists(c => c.Type == ChipType.CHIP_GOLD) || removedLackingChips.Keys.ToList().Exists(c => c.Type == ChipType.CHIP_GOLD))
        {
            StartCoroutine(ShowLevelCompleteWindow(true));
        }

    }

    #endregion

    #region Click Bonuses

    /// <summary>
    /// Only chips with content react; tray chips lose their chains in the Tray model at once, while
    /// the visible clean-up waits for the hammer animation to finish.
    /// </summary>
    public void OnHammer(ChipBehavior chipBehavior)
    {
        if (chipBehavior.HasContent())
        {
            bool hasChains = chipBehavior.Chip.Chains > 0;
            if (chipBehavior.InsideTray)
                Tray.UnchainItem(chipBehavior.Id);

            // Sounds are timed against the hammer animation: pop at 0.2 s, hit and screen shake at
            // 0.5 s, chain break at 0.6 s only when the chip had chains.
            LeanTween.delayedCall(0.2f, () =>
                {
                    AudioController.Instance.PlaySound(SoundType.Popup);
                });
            LeanTween.delayedCall(0.5f, () =>
                {
                    AudioController.Instance.PlaySound(SoundType.Hammer);
                    shaker.Shake();
                });
            if (hasChains)
            {
                LeanTween.delayedCall(0.6f, () =>
                    {
                        AudioController.Instance.PlaySound(SoundType.ChainBreak);
                    });
            }
            AnimHammerEffect(chipBehavior.gameObject.transform, () =>
                {
                    // A linked chip's partner on the same layer is unlocked before the chip is
                    // cleaned.
                    if (chipBehavior.Chip.Linked != Chip.LinkedSide.NONE)
                    {
                        var linkedChip = _level.GetLinkedChip(chipBehavior.Chip, chipBehavior.LayerIndex);
                        ChipBehavior linkedChipBehavior = GetChipBehavior(linkedChip.Position.x, linkedChip.Position.y, chipBehavior.LayerIndex);
                        linkedChipBehavior.SetUnlocked(true);
                    }
                    chipBehavior.CleanChip();
                });
            // The booster is counted and synced only when the chip had content; a tap on a chip
            // without it uses nothing.
            BoostersController.Instance.SetSilentSwitch(BoosterType.Hammer);
            BoostersController.Instance.OnHammerUsed.Invoke();
            PlayerData.Instance.UseHammerBonus();
            SyncController.Instance.SendHints();
            usedHammers++;
        }
    }

    /// <summary>
    /// Only acts on a tray chip. Unchained tray chips of its type are gathered and the rest of a
    /// group is requested from the field; if every tray chip of that type is chained, nothing
    /// happens and no booster is consumed.
    /// </summary>
    public void OnMagnet(ChipBehavior chipBehavior)
    {
        if (!chipBehavior.InsideTray)
            return;

        var trayChips = new List<Tray.TrayItem>();
        var removedLackingChips = new Dictionary<Chip, int>();
        var removedLinkedChips = new Dictionary<Chip, int>();

        var type = chipBehavior.Chip.Type;
        //particular tiles
        trayChips.AddRange(_tray.ChipsByType(type));

        var chainedTrayChips = trayChips.FindAll(c => c.ChainsLeft > 0);
        trayChips.RemoveAll(c => c.ChainsLeft > 0);

        if (trayChips.Count == 0)
            return;
        // With a group size of 3 and one unchained chip of the type in the tray, two more are
        // requested from the field.
        var requiredCount = LevelGenerator.CHIPS_PER_GROUP - trayChips.Count;

        _level.GetLackingChips(type, requiredCount, removedLackingChips, removedLinkedChips);

        // When the field cannot supply enough, the chained tray chips of that type are added as
        // well to fill the group.
        if (removedLackingChips.Count + trayChips.Count < LevelGenerator.CHIPS_PER_GROUP)
        {
            trayChips.AddRange(chainedTrayChips);
        }

        ScreenLock.Instance.Activate(true);

        foreach (var trayChip in trayChips)
        {
            _tray.RemoveChip(trayChip);
            ChipBehavior chip;
            if (_chips.TryGetValue(trayChip.Id, out chip))
            {
                ShowChipDisappear(chip.gameObject.transform.position);
                // A clone flies off from the chip's spot before the original is recycled, so the
                // removal stays visible.
                ChipCloneMove(chip);
                pool.ReturnObjectToPool(chip.gameObject);
                _chips.Remove(chip.Id);
            }
        }

        foreach (var chip in removedLackingChips)
        {
            ShowChipDisappear(GetPosition(chip.Key.Position.x, chip.Key.Position.y, chip.Value));

            if (_level.RemoveChip(chip.Key, chip.Value))
            {
                ChipBehavior cb = GetChipBehavior(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
                if (cb != null)
                {
                    ChipCloneMove(cb);
                    pool.ReturnObjectToPool(cb.gameObject);
                    _chips.Remove(cb.Id);
                }
            }
        }

        foreach (var linkedChip in removedLinkedChips)
        {
            ChipBehavior linkedChipBehavior = GetChipBehavior(linkedChip.Key.Position.x, linkedChip.Key.Position.y, linkedChip.Value);
            if (linkedChipBehavior != null)
            {
                _level.GetLinkedChip(linkedChip.Key, linkedChip.Value);
                linkedChipBehavior.SetUnlocked(true);
            }
        }

        UpdateGameFieldChips();

        UpdateBonusScoreTray(-1);

        Resizer.Instance.EnlargeChips();

        PlayerData.Instance.UseMagnetBonus();
        SyncController.Instance.SendHints();
        usedMagnets++;
        BoostersController.Instance.SetSilentSwitch(BoosterType.Magnet);
        BoostersController.Instance.OnMagnetUsed.Invoke ();

        // Removing any gold chip, from the tray or field, ends the level as a win.
        if (IsWin() || trayChips.Exists(c => c.Type == ChipType.CHIP_GOLD) || removedLackingChips.Keys.ToList().Exists(c => c.Type == ChipType.CHIP_GOLD))
        {
            StartCoroutine(ShowLevelCompleteWindow(true));
        }
    }

    #endregion

    #region Reverse

    /// <summary>
    /// Sends the last chip added to the tray back to its field cell. Returns false only for the
    /// guard cases; when the chip's ChipBehavior is missing or the item is not visible no flight
    /// starts, yet the booster is still used and true is returned.
    /// </summary>
    public bool OnReverse()
    {
        if (_hintFuncLock || _levelFinished || _tray.Count == 0)
        {
            return false;
        }
        var chip = _tray.GetLastAdded();
        if (chip == null)
            return false;
        
        ChipBehavior chipBehavior = GetChipBehavior(chip.Position.x, chip.Position.y, chip.LayerIndex);
        if (chipBehavior != null && chip.Visible)
        {
            StartCoroutine(MoveTrailFromTray(chip, chipBehavior));
        }
        AudioController.Instance.PlaySound(SoundType.HintReverse);
        PlayerData.Instance.UseReverseBonus();
        SyncController.Instance.SendHints();
        usedRevs++;

        return true;
    }

    #endregion

    /// <summary>
    /// Fills the three output collections without touching the tray or board. Distinct non-gold
    /// tray types are taken in tray order, and for the first min(groups, type count) of them all
    /// tray items of that type are taken plus enough field chips to complete a group. Example:
    /// groups 2 with red, red and blue in the tray takes both reds plus one field red, and the blue
    /// plus two field blues, for a group size of 3.
    /// </summary>
    public void RemoveGroups(int groups, List<Tray.TrayItem> trayChips, Dictionary<Chip, int> lackingChips, Dictionary<Chip, int> linkedChips)
    {
        //distinct types
        var types = new List<ChipType>();
        foreach (var item in _tray.Tiles)
        {
            if (item.Type != ChipType.CHIP_GOLD && !types.Exists(t => t == item.Type))
            {
                types.Add(item.Type);
            }
        }
        int count = Mathf.Min(groups, types.Count);
        
        for (int i = 0; i < count; i++)
        {
            //fill trayChips with types
            var type = types[i];
            var tiles = _tray.ChipsByType(type);
            trayChips.AddRange(tiles);

            var requiredChips = LevelGenerator.CHIPS_PER_GROUP - tiles.Count;
            Dictionary<Chip, int> remChips = new Dictionary<Chip, int>();
            Dictionary<Chip, int> liChips = new Dictionary<Chip, int>();

            _level.GetLackingChips(type, requiredChips, remChips, liChips);

            foreach (var chip in remChips)
            {
                lackingChips.Add(chip.Key, chip.Value);
            }
            foreach (var chip in liChips)
            {
                linkedChips.Add(chip.Key, chip.Value);
            }
        }

        //if we here and  trayChips count is not equal with _chips count

        if (groups > types.Count && trayChips.Count != _chips.Count)
        {
            //removing available chips from strike
            int remove = groups - types.Count;
            // Works on a copy so the real dictionary is untouched, with chips already chosen above
            // excluded from the draw.
            var available = _chips.ToDictionary(entry => entry.Key, entry => entry.Value);
            foreach (var removing in lackingChips)
            {
                ChipBehavior cb = GetChipBehavior(removing.Key.Position.x, removing.Key.Position.y, removing.Value);
                if (cb != null)
                    available.Remove(cb.Id);
            }
            for (int i = 0; i < remove; i++)
            {
                ChipType randomTypeToDestroy = available.ElementAtOrDefault(UnityEngine.Random.Range(0, available.Count)).Value.Chip.Type;
                if (randomTypeToDestroy == ChipType.DUMMY)
                {
                    continue;
                }
                Dictionary<Chip, int> destroying = new Dictionary<Chip, int>();
                for (int j = 0; j < LevelGenerator.CHIPS_PER_GROUP; j++)
                {
                    // Takes the last matching entries of the copy and removes each one, so the
                    // same chip cannot be picked twice.
                    var chip = available.Last(availableChip => availableChip.Value.Chip.Type == randomTypeToDestroy);
                    destroying.Add(chip.Value.Chip, chip.Value.LayerIndex);
                    available.Remove(chip.Key);
                }

                foreach (var c in destroying)
                {
                    lackingChips.Add(c.Key, c.Value);
                }
            }
        }
    }

    /// <summary>
    /// Pooled visual copy of a magnet chip drawn above the screen lock at order 30. ClonePosNum
    /// gives consecutive clones different paths, wrapping after 2. On arrival the clone triggers
    /// the shared three-magnet effect and gets the "MovingChip" sorting layer back before returning
    /// to the pool, so a reused object does not stay on the lock layer.
    /// </summary>
    private void ChipCloneMove(ChipBehavior chipBehavior)
    {
        GameObject chipClone = pool.GetObjectFromPool("Chips", Vector3.zero, Quaternion.identity);
        Sprite spriteToSet = chipBehavior.GetChipSprite();
        chipClone.transform.SetParent(ChipsHint.transform);
        chipClone.GetComponent<SpriteRenderer>().sprite = spriteToSet;
        chipClone.GetComponent<SpriteRenderer>().color = Color.white;
        chipClone.GetComponent<SpriteRenderer>().sortingLayerName = "ScreenLock";
        chipClone.GetComponent<SpriteRenderer>().sortingOrder = 30;

        chipClone.transform.position = new Vector2(chipBehavior.gameObject.transform.position.x, chipBehavior.gameObject.transform.position.y);
        
        var cloneMove = chipClone.GetComponent<ChipMove>();
        cloneMove.CloneStartMove(ClonePosNum);
        cloneMove.Speed = 2.5f;
        cloneMove.Move();
        cloneMove.SetTargetHandler(() =>
        {
            ShowThreeMagnetEffect(spriteToSet);
            chipClone.GetComponent<SpriteRenderer>().sortingLayerName = "MovingChip";
            pool.ReturnObjectToPool(chipClone);
        });
        ClonePosNum++;
        if (ClonePosNum > 2)
        {
            ClonePosNum = 0;
        }
    }

    /// <summary>
    /// Bomb-content variant of the continue-game clear: the group count comes from cCntF and each
    /// removal waits 0.1 s, which is why it runs as a coroutine; it has no empty-tray check.
    /// </summary>
    public IEnumerator OnThreeBombs()
    {
        if (_levelFinished)
        {
            yield break;
        }
        var removedTrayChips = new List<Tray.TrayItem>();
        var removedLackingChips = new Dictionary<Chip, int>();
        var removedLinkedChips = new Dictionary<Chip, int>();

        RemoveGroups(ServerConfig.Instance.Config.cCntF, removedTrayChips, removedLackingChips, removedLinkedChips);
			
        ScreenLock.Instance.Activate(false);

        foreach (var trayChip in removedTrayChips)
        {
            _tray.RemoveChip(trayChip);
            ChipBehavior chipBehavior = null;
            if (_chips.TryGetValue(trayChip.Id, out chipBehavior))
            {
                ShowChipDisappear(chipBehavior.gameObject.transform.position);
                ShowChipBoom(chipBehavior.gameObject.transform.position);
                pool.ReturnObjectToPool(chipBehavior.gameObject);
                _chips.Remove(chipBehavior.Id);
                yield return new WaitForSeconds(0.1f);
            }
        }

        foreach (var chip in removedLackingChips)
        {
            Vector3 effectPos = GetPosition(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
            ShowChipDisappear(effectPos);

            if (_level.RemoveChip(chip.Key, chip.Value))
            {
                ChipBehavior chipBehavior = GetChipBehavior(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
                if (chipBehavior != null)
                {
                    ShowChipBoom(effectPos);
                    pool.ReturnObjectToPool(chipBehavior.gameObject);
                    _chips.Remove(chipBehavior.Id);
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }

        foreach (var chip in removedLinkedChips)
        {
            ChipBehavior chipBehavior = GetChipBehavior(chip.Key.Position.x, chip.Key.Position.y, chip.Value);
            if (chipBehavior != null)
            {
                _level.GetLinkedChip(chip.Key, chip.Value);
                chipBehavior.SetUnlocked(true);
            }
        }

        UpdateGameFieldChips();

        UpdateBonusScoreTray(-1);

        Resizer.Instance.EnlargeChips();

        ScreenLock.Instance.Deactivate();
			
        if (IsWin() || removedTrayChips.Exists(c => c.Type == ChipType.CHIP_GOLD) || removedLackingChips.Keys.ToList().Exists(c => c.Type == ChipType.CHIP_GOLD))
        {
            StartCoroutine(ShowLevelCompleteWindow(true));
        }
    }

    /// <summary>
    /// The first arriving clone starts the effect and later clones return early; the finish
    /// callback raises OnRemoveGroup and the magnet tutorial event and then clears the flag.
    /// </summary>
    private void ShowThreeMagnetEffect(Sprite spriteToSet)
    {
        if (calledEffect)
            return;
        AudioController.Instance.PlaySound(SoundType.HintMatch3);
        GameObject threeMagnet = pool.GetObjectFromPool("ThreeMagnet", Vector3.zero, Quaternion.identity);
        threeMagnet.transform.SetParent(ChipsHint.transform);
        threeMagnet.GetComponent<ThreeMagnetEffect>().SetInitial(spriteToSet, () =>
        {
            OnRemoveGroupFromTray();
            if (BoostersController.Instance.OnMagnetUsedTutorial != null)
            {
                BoostersController.Instance.OnMagnetUsedTutorial.Invoke();
            }
            pool.ReturnObjectToPool(threeMagnet);
            calledEffect = false;
        });
        calledEffect = true;

    }
    #endregion

    /// <summary>
    /// Linear search of all chips, field and tray, by cell and layer; null when none matches.
    /// </summary>
    public ChipBehavior GetChipBehavior(int x, int y, int layer)
    {
        foreach (var chip in _chips)
        {
            if (chip.Value.X == x && chip.Value.Y == y && chip.Value.LayerIndex == layer)
            {
                return chip.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by reference to the Chip model and returns the tile id in chipIndex, or -1 and null
    /// when nothing matches.
    /// </summary>
    public ChipBehavior GetChipBehavior(Chip chip, out int chipIndex)
    {
        ChipBehavior tryChip = null;

        for (int i = 0; i < _chips.Count; i++)
        {
            if (_chips.TryGetValue(i, out tryChip))
            {
                if (tryChip.Chip == chip)
                {
                    chipIndex = i;
                    return _chips[i];
                }
            }
        }
        chipIndex = -1;
        return null;
    }

    /// <summary>
    /// Finds a tray chip by its slot order; null when that slot is empty or still in flight.
    /// </summary>
    public ChipBehavior GetChipBehaviorInsideTray(int order)
    {
        foreach (var chip in _chips)
        {
            if (chip.Value.InsideTray && chip.Value.OrderInTray == order)
            {
                return chip.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Recomputes availability for every chip from the Level model; each removal or re-add can free
    /// or cover others.
    /// </summary>
    public void UpdateGameFieldChips(bool interactable = true)
    {
        foreach (var chipBehavior in _chips.Values)
        {
            chipBehavior.SetAvailable(_level.IsChipAvailable(chipBehavior.Chip, chipBehavior.LayerIndex), interactable);
        }
    }

    /// <summary>
    /// Returns false when the tray has no room, or when the chip is linked and the tray cannot take
    /// both halves. Otherwise the Tray model reserves the slots at once and the flights start; the
    /// linked partner starts 0.05 s later with byUser false so the tap events fire only once. Items
    /// with a negative order are reserved but not flown, and true is still returned.
    /// </summary>
    public bool TryToAddChipToTray(int id, Chip chip, int layerIndex, ChipBehavior chipBehavior, bool byUser)
    {
        if (!_tray.CanAddChip())
        {
            return false;
        }

        Chip linkedChip = _level.GetLinkedChip(chip, layerIndex);
        bool hasLinkedChip = linkedChip != null;

        if (hasLinkedChip && !_tray.CanAddCouple(chip.Type))
        {
            return false;
        }

        Tray.TrayItem trayItem = _tray.AddChip(id, chip, layerIndex);
        if (trayItem != null)
        {
            if (trayItem.Order >= 0)
            {
                StartCoroutine(AddChipToTrayCoroutine(trayItem, chip, layerIndex, chipBehavior, 0, hasLinkedChip, byUser));
            }
        }

        if (hasLinkedChip)
        {
            var linkedChipBehavior = GetChipBehavior(linkedChip.Position.x, linkedChip.Position.y, layerIndex);
            if (linkedChipBehavior != null)
            {
                trayItem = _tray.AddChip(linkedChipBehavior.Id, linkedChip, layerIndex);
                if (trayItem != null)
                {
                    if (trayItem.Order >= 0)
                    {
                        StartCoroutine(AddChipToTrayCoroutine(trayItem, linkedChip, layerIndex, linkedChipBehavior, 0.05f, hasLinkedChip, false));
                    }
                }
            }
        }

        AudioController.Instance.PlaySound(SoundType.GemTap);

        if (byUser && OnChipClick != null)
        {
            OnChipClick(chipBehavior);
        }

        if (!MadeMove && byUser)
        {
            MadeMove = true;
        }

        return true;
    }

    /// <summary>
    /// Order matters: the chip stops taking taps, leaves the Level model and loses its unlocked
    /// look, and availability is refreshed so chips beneath it can be tapped before it lands.
    /// </summary>
    private IEnumerator AddChipToTrayCoroutine(Tray.TrayItem trayItem, Chip chip, int layerIndex, ChipBehavior chipBehavior, float delay, bool hasLinkedChip, bool byUser)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        chipBehavior.SetInteractable(false);

        _level.RemoveChip(chip, layerIndex);
        chipBehavior.SetUnlocked(false);
        UpdateGameFieldChips();

        MoveChipToTray(chip, layerIndex, trayItem, chipBehavior, hasLinkedChip, byUser);

        yield return null;
    }

    /// <summary>
    /// The chip is moved under the tray while keeping its world position, and its start z is set to
    /// its layer index. The curve passes a point at 0.8 of the target, one unit higher: for slot 0
    /// at (-4.23, 3.95) that is (-3.384, 4.16).
    /// </summary>
    private void MoveChipToTray(Chip chip, int layerIndex, Tray.TrayItem trayItem, ChipBehavior chipBehavior, bool hasLinkedChip, bool byUser)
    {
        var startPos = chipBehavior.transform.position;
        chipBehavior.transform.SetParent(TrayTransform);
        chipBehavior.transform.position = startPos;

        var initialPos = new Vector3(startPos.x, startPos.y, layerIndex);

        var targetPosition = GetPositionInTray(trayItem.Order);
        // The model chip loses its linked side here, so linking no longer applies to it once it is
        // in the tray.
        if (hasLinkedChip)
        {
            // Убираем половинку из линкованного чипа, чтобы он не работал 
            chip.Linked = Chip.LinkedSide.NONE;
            chipBehavior.SetUnlocked(false);
        }

        chipBehavior.ChipMove.SetPath("TRAY", initialPos, new Vector2(targetPosition.x * 0.8f, targetPosition.y * 0.8f + 1f), targetPosition);
        chipBehavior.ChipMove.SetScale(chipBehavior.transform.localScale, TRAY_SCALE);
        chipBehavior.ChipMove.Move();
        // Registered before the flight ends so Update and RemoveChipsFromTray can retarget it.
        _movingToTrayChips[trayItem.Id] = chipBehavior;
        chipBehavior.ChipMove.SetTargetHandler(() =>
        {
            OnChipMoveEnd(chip, trayItem, chipBehavior, byUser);
        });
    }

    /// <summary>
    /// Settles a landed chip: it is stacked in the Tray model, moved to an earlier free slot when
    /// GetAvailableSlot offers one, shown, then matched.
    /// </summary>
    private void OnChipMoveEnd(Chip chip, Tray.TrayItem trayItem, ChipBehavior chipBehavior, bool byUser)
    {
        _hintFuncLock = true;
        chipBehavior.MovingByClick = false;
        _movingToTrayChips.Remove(trayItem.Id);
        _tray.AddChipToStack(trayItem);

        int slot = trayItem.Order;
        int existingSlot = _tray.GetAvailableSlot(chip);

        if (existingSlot >= 0 && existingSlot < slot)
        {
            slot = existingSlot;
            _tray.ChangeOrder(trayItem.Order, slot);
        }
        _tray.SetVisibleById(trayItem.Id, true);

        chipBehavior.InsideTray = true;
        chipBehavior.OrderInTray = slot;

        // When no group formed and the tray is now full, the level is lost.
        if (!RemoveChipsFromTray(chip.Type, trayItem, slot))
        {
            var spaceLeft = _tray.CanAddChip(true);
            if (!spaceLeft)
            {
                StartCoroutine(ShowLevelCompleteWindow(false));
            }
        }

        // Also a loss: nothing in flight, board empty, chips left in the tray. StartCoroutine runs
        // ShowLevelCompleteWindow up to its first yield right away, so if the full-tray branch
        // above already fired, _levelFinished is set and this check is skipped.
        if (_movingToTrayChips.Count == 0 && Level.ChipsCount() == 0 && Tray.Count > 0 && !_levelFinished)
        {
            StartCoroutine(ShowLevelCompleteWindow(false));
        }

        _hintFuncLock = false;

        if (byUser && OnChipEndMove != null)
        {
            OnChipEndMove(chipBehavior);
        }
    }

    /// <summary>
    /// Returns false when the tray has no complete group of chipType. On success, score, the
    /// explosion effect, content rewards and possibly a win follow.
    /// </summary>
    public bool RemoveChipsFromTray(ChipType chipType, Tray.TrayItem trayItem, int slot)
    {
        IList<int> removedChips = _tray.TryRemoveGroup(chipType);
        if (removedChips == null)
        {
            return false;
        }

        foreach (var tile in _tray.Tiles)
        {
            // Chips still flying get a new target, since removing the group shifts the remaining
            // slots.
            if (tile.MovedFrom >= 0 && _movingToTrayChips.ContainsKey(tile.Id))
            {
                ChipBehavior movingChip = null;
                if (_chips.TryGetValue(tile.Id, out movingChip))
                {
                    movingChip.ChipMove.SetTargetPosition(GetPositionInTray(trayItem.Order));
                    trayItem.MovedFrom = -1;
                }
            }
        }

        UpdateBonusScoreTray(slot);

        List<float> xPositions = new List<float>();
        float yPosition = -4.2f;
        // Content is read before the removed chips leave _chips, because CheckForContent finds
        // them through their tray slots.
        ChipContentType content = CheckForContent(removedChips);

        foreach (var removedChip in removedChips)
        {
            ChipBehavior chipBehavior = GetChipBehaviorInsideTray(removedChip);
            if (chipBehavior != null)
            {
                xPositions.Add(chipBehavior.gameObject.transform.position.x);
                yPosition = chipBehavior.gameObject.transform.position.y;
                pool.ReturnObjectToPool(chipBehavior.gameObject);
                _chips.Remove(chipBehavior.Id);
            }
        }
        // After sorting, index 1 is the middle x when three chips are removed, where the explosion
        // is placed; y is taken from the last chip found, with -4.2 when none is.
        xPositions.Sort();

        GameObject explosion = pool.GetObjectFromPool("ChipExplode", Vector3.zero, Quaternion.identity);
        explosion.transform.SetParent(TopPanel.transform, false);
        explosion.transform.position = new Vector3(xPositions[1], yPosition, 90f);

        // Narrower screens, ratio under 1.5, get a smaller explosion.
        if (WindowManager.Instance.ScreenRatio < 1.5f)
        {
            explosion.transform.localScale = new Vector3(0.85f, 0.85f, 1f);
        }

        explosion.GetComponent<AnimationCustomEnd>().SetHandler(() =>
        {
            pool.ReturnObjectToPool(explosion);
        });
        AnimChipContent(content);

        // Time chips grant the time bonus on top of any content reward.
        if (chipType == ChipType.CHIP_TIME)
        {
            GameWindow.Instance.RecieveTimeBonus();
        }
        Resizer.Instance.EnlargeChips();

        if (IsWin() || chipType == ChipType.CHIP_GOLD)
        {
            StartCoroutine(ShowLevelCompleteWindow(true));
        }

        return true;
    }

    /// <summary>
    /// Returns the content shared by all removed chips, or NONE when any differs: coin, coin, none
    /// gives NONE. Every id must still resolve to a tray chip.
    /// </summary>
    private ChipContentType CheckForContent(IList<int> removedChips)
    {
        ChipContentType tempContent = GetChipBehaviorInsideTray(removedChips[0]).Chip.Content;
        var allSame = true;

        for (int i = 1; i < removedChips.Count; i++)
        {
            if (GetChipBehaviorInsideTray(removedChips[i]).Chip.Content != tempContent)
                allSame = false;
        }
        return allSame ? tempContent : ChipContentType.NONE;
    }

    /// <summary>
    /// Coins add cCntC from the server config, clocks grant time, and bombs start the bomb clear.
    /// </summary>
    private void AnimChipContent(ChipContentType content)
    {
        switch (content)
        {
            case ChipContentType.COIN:
                PlayerData.Instance.CoinsCount += ServerConfig.Instance.Config.cCntC;
                break;
            case ChipContentType.CLOCK:
                GameWindow.Instance.RecieveTimeBonus();
                break;
            case ChipContentType.BOMB:
                StartCoroutine(OnThreeBombs());
                break;
            case ChipContentType.NONE:
            default:
                break;
        }
    }

    /// <summary>
    /// Locks the screen and flies a trail from the tray slot to the chip's cell, both at 0.8 scale;
    /// the chip starts back 0.1 s later and the trail is destroyed 1.5 s after that.
    /// </summary>
    private IEnumerator MoveTrailFromTray(Tray.TrayItem chip, ChipBehavior chipBehavior)
    {
        ScreenLock.Instance.Activate();

        var fromPosition = GetPositionInTray(chip.Order);
        var targetPosition = GetPosition(chip.Position.x, chip.Position.y, chip.LayerIndex);
        targetPosition = new Vector3(targetPosition.x * 0.8f, targetPosition.y * 0.8f, targetPosition.z);

        GameObject _trailOBJ = Instantiate(TailPrefab);
        _trailOBJ.transform.position = new Vector3(fromPosition.x * 0.8f, fromPosition.y * 0.8f + 0.2f, fromPosition.z);

        Vector3 _startPosition = new Vector3(_trailOBJ.transform.position.x, _trailOBJ.transform.position.y + 1f, _trailOBJ.transform.position.z);
        Vector3 _controlPoint1 = new Vector3(_startPosition.x, _startPosition.y + 2f, _startPosition.z);
        Vector3 _controlPoint2 = new Vector3(targetPosition.x, targetPosition.y + 2f, targetPosition.z);

        // LeanTween reads a four-point path as start, second control, first control, end, which is
        // why the controls are listed in this order.
        Vector3[] path = { _startPosition, _controlPoint2, _controlPoint1, targetPosition };

        LeanTween.move(_trailOBJ, path, 0.25f).setEase(LeanTweenType.easeOutQuad);

        yield return new WaitForSeconds(0.1f);

        MoveChipFromTray(chip, chipBehavior);

        yield return new WaitForSeconds(1.5f);

        Destroy(_trailOBJ);
    }

    /// <summary>
    /// The chip starts above its tray slot, where y / 0.8 + 1 turns slot 0's 3.95 into 5.9375, and
    /// flies to its cell while growing from tray scale to board scale.
    /// </summary>
    private void MoveChipFromTray(Tray.TrayItem chip, ChipBehavior chipBehavior)
    {
        chipBehavior.transform.SetParent(ChipsParentTransform);

        _amountMovedChipsFromTray++;
        GameFieldBlockPanel.SetActive(true);
        var targetPosition = GetPositionInTray(chip.Order);
        targetPosition = new Vector3(targetPosition.x, targetPosition.y / 0.8f + 1f, targetPosition.z);
        var finalPosition = GetPosition(chip.Position.x, chip.Position.y, chip.LayerIndex);

        chipBehavior.ChipMove.SetPath("BACK", targetPosition, finalPosition, targetPosition);
        chipBehavior.ChipMove.SetScale(TRAY_SCALE, BASE_SCALE);
        chipBehavior.ChipMove.Move();
        chipBehavior.ChipMove.SetTargetHandler(() =>
        {
            // On arrival the chip is added back to its layer with LinkedSide.NONE, so any link it
            // had is gone. The Tray model drops it only now, so the tray count still includes it
            // during the flight.
            Layer l = _level.GetLayer(chip.LayerIndex);
            if (l != null)
            {
                _amountMovedChipsFromTray--;
                if (_amountMovedChipsFromTray <= 0)
                {
                    GameFieldBlockPanel.SetActive(false);
                }
                l.AddChip(chip.Position, chip.Type, Chip.LinkedSide.NONE);
                UpdateGameFieldChips();
                chipBehavior.InsideTray = false;
                chipBehavior.SetInteractable(true);
            }

            _tray.RemoveChipTray(chip);
            BoostersController.Instance.OnReverseUsed.Invoke();
            ScreenLock.Instance.Deactivate();
        });
    }

    /// <summary>
    /// The block panel stays up for the whole shuffle; Shuffle turns it off at the end.
    /// </summary>
    public void StartShuffle()
    {
        BlockPanel.SetActive(true);
        StartCoroutine(Shuffle());
    }

    /// <summary>
    /// Gold and stone chips and tray chips keep their types; the rest exchange types in random
    /// pairs while the board spins, after a few forced swaps that keep tray pairs matchable.
    /// </summary>
    private IEnumerator Shuffle()
    {
        LeanTween.delayedCall(0.01f, () =>
        {
            AudioController.Instance.PlaySound(SoundType.Shuffle);
            AudioController.Instance.PlaySound(SoundType.HintReverse);
        });
        tempChips = _chips.Values.ToList();
        List<ChipBehavior> trayChips = tempChips.FindAll(c => c.InsideTray);

        tempChips.RemoveAll(chip => chip.Chip.Type == ChipType.CHIP_GOLD);
        tempChips.RemoveAll(chip => chip.Chip.Type == ChipType.CHIP_STONE);
        SpawnAvailableCombinations();

        GameWindow.Instance.boostersContainerCanvas.sortingLayerName = "Default";

        var rand = new System.Random();
        float angle = 0;
        float tempOffset = 0f;
        // At most pairsPerIter swaps per tick for ten ticks: 100 candidates give 5 per tick, while
        // 30 give 1, which is raised to 20.
        var pairsPerIter = tempChips.Count / 20;
        if (pairsPerIter <= 1) pairsPerIter = 20;
        //fill in and out chips
        foreach (var trayChip in trayChips)
        {
            // Tray chips drop to the lowest drawing order so the flying board chips pass over
            // them; SetCorrectOrder restores them at the end.
            trayChip.SetLowestOrder();
        }
        //self rotation
        LeanTween.scale(ChipsParentTransform.gameObject, new Vector3(1.1f, 1.1f, 1f), 1.1f).setEase(LeanTweenType.easeInCubic).setLoopPingPong(1);
        LeanTween.rotateAroundLocal(ChipsParentTransform.gameObject, Vector3.forward, -720f, 2.2f).setEase(LeanTweenType.easeInOutQuad);
        yield return new WaitForSeconds(0.1f);
        
        
        foreach (var chip in tempChips)
        {
            // Each chip flies to a random point between 2.5 and 7 units from the parent's centre.
            angle = UnityEngine.Random.Range(0f, 6.28f);
            tempOffset = UnityEngine.Random.Range(2.5f, 7f);
            Vector2 tmpPos = new Vector2(tempOffset * Mathf.Cos(angle), tempOffset * Mathf.Sin(angle));
            LeanTween.moveLocal(chip.gameObject, tmpPos, 0.5f + UnityEngine.Random.Range(-0.2f, 0.2f)).setEase(LeanTweenType.easeInOutQuad);
        }

        yield return new WaitForSeconds(0.4f);
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.1f);
            var swappedCount = 0;
            // Stops once fewer than two chips remain free; both chips of a swap leave the pool.
            while (swappedCount < pairsPerIter && chipsToSwap.Count > 1)
            {
                var currChip = chipsToSwap.ElementAt(rand.Next(0, chipsToSwap.Count));
                var replChip = chipsToSwap.ElementAt(rand.Next(0, chipsToSwap.Count));
                if (currChip == null || replChip == null)
                {
                    continue;
                }
                SwapChips(currChip, replChip);
                chipsToSwap.Remove(currChip);
                chipsToSwap.Remove(replChip);
                swappedCount += 1;                
            }
        }
        // Forced swaps come after the random rounds; their chips were never in the swap pool, so
        // the random rounds cannot undo them.
        foreach (var pairs in replacementPairs)
        {
            SwapChips(pairs.Key, pairs.Value);
        }
        tempChips.Clear();
        replacementPairs.Clear();
        yield return new WaitForSeconds(0.2f);
        
        // Field chips fly back to their cells over about 0.4 to 0.6 s.
        foreach (var chip in _chips)
        {
            if (!chip.Value.InsideTray)
            {
                chip.Value.SetCoordsAccordingChip(0.5f + UnityEngine.Random.Range(-0.1f, 0.1f));
            }
        }
        
        yield return new WaitForSeconds(0.5f);
        foreach (var chip in trayChips)
        {
            chip.SetCorrectOrder();
        }

        GameWindow.Instance.boostersContainerCanvas.sortingLayerName = "ModalWindow";
        
        PlayerData.Instance.UseShuffleBonus();
        SyncController.Instance.SendHints();
        usedShuffles++;
        BoostersController.Instance.OnShuffleUsed.Invoke();
        if (!MadeMove)
        {
            MadeMove = true;
        }
        BlockPanel.SetActive(false);
    }

    /// <summary>
    /// Both chips leave the Level model before their types change and are added back afterwards, so
    /// the model sees each chip removed with its old type and added with its new one.
    /// </summary>
    private void SwapChips(ChipBehavior currChip, ChipBehavior replChip)
    {
        var currType = currChip.Chip.Type;
        Level.RemoveChip(currChip.Chip, currChip.LayerIndex);
        Level.RemoveChip(replChip.Chip, replChip.LayerIndex);
        currChip.SetNewType(replChip.Chip.Type);
        replChip.SetNewType(currType);
        Level.AddChip(currChip.Chip, currChip.LayerIndex);
        Level.AddChip(replChip.Chip, replChip.LayerIndex);
    }
    /// <summary>
    /// Keeps a match reachable after the shuffle. For up to two types held at least twice in the
    /// tray, one available field chip of that type is kept out of the random swaps; if none exists,
    /// a chip of that type is paired to swap with an available chip. With no such pairs and at most
    /// four tray chips, two chips of the first tray chip's type are paired that way.
    /// </summary>
    private void SpawnAvailableCombinations()
    {
        var trayChipsInRound = tempChips.FindAll(chip=> chip.InsideTray);
        tempChips.RemoveAll(chip => chip.InsideTray);
        chipsToSwap = tempChips.ToList();
        if (trayChipsInRound.Count == 0)
            return;
        //поиск комбинаций с чипами в трее
        var similarTypes = new List<ChipType>();
        var grp0 = trayChipsInRound.GroupBy(chip => chip.Chip.Type);
        var grp = grp0.Where(item => item.Count() > 1);
        foreach (var item in grp)
        {
            similarTypes.Add(item.Key);
        }

        if (similarTypes.Count > 0)
        {
            if (similarTypes.Count > 2)
                similarTypes = similarTypes.GetRange(0, 2).ToList();
            foreach (var type in similarTypes)
            {
                // такого типа чипы в трее есть, и в списке доступных к перемешиванию чипов - есть
                var chipsThisType = chipsToSwap.FindAll(chip => chip.IsAvailable && chip.Chip.Type == type);
                if (chipsThisType.Count > 0)
                {
                    chipsToSwap.Remove(chipsThisType[0]);
                }
                else
                {
                    SetChipsToReplace(type);
                }
            }
        }
        else
        {
            if (trayChipsInRound.Count <= 4)
            {
                SetChipsToReplace(trayChipsInRound[0].Chip.Type, 2);
            }
        }
    }

    /// <summary>
    /// Each pair takes the first free chip of the type and the first free available chip; both
    /// leave the swap pool so only the forced swap touches them. A free chip of that type must
    /// exist.
    /// </summary>
    private void SetChipsToReplace(ChipType type, int count = 1)
    {
        for (int i = 0; i < count; i++)
        {
            var chipToChange = chipsToSwap.First(chip => chip.Chip.Type == type);
            var chipToSwap = chipsToSwap.First(chip => chip.IsAvailable);
            replacementPairs.Add(chipToChange, chipToSwap);
            chipsToSwap.Remove(chipToChange);
            chipsToSwap.Remove(chipToSwap);
        }
    }

    /// <summary>
    /// Tutorial set-up: adds the first available chained chip, then five available chips of
    /// distinct types 0.2 s apart, all as user taps; it expects at least five such types.
    /// </summary>
    public IEnumerator AddChipsToTrayForTutorial()
    {
        var chipsToTray = _chips.Values.ToList().FindAll(c => c.IsAvailable);
        var chipChained = chipsToTray.FirstOrDefault(c => c.Chip.Chains > 0);
        if (chipChained == null)
            yield break;

        chipsToTray.Remove(chipChained);
        chipsToTray = chipsToTray.Distinct(new ChipTypeComparer()).ToList();
        Instance.TryToAddChipToTray(chipChained.Id, chipChained.Chip, chipChained.LayerIndex, chipChained, true);

        for (int i = 0; i < 5; i++)
        {
            yield return new WaitForSeconds(0.2f);
            var trayChip = chipsToTray[i];
            Instance.TryToAddChipToTray(trayChip.Id, trayChip.Chip, trayChip.LayerIndex, trayChip, true);
        }
    }

    /// <summary>
    /// Looks only at the highest layer index present and returns its first spiked chip, or null.
    /// </summary>
    public ChipBehavior FindSpikedChipForTutorial()
    {
        int topInd = _chips.Values.Max(chip => chip.LayerIndex);
        List<ChipBehavior> chips = _chips.Values.ToList().FindAll(chip => chip.LayerIndex == topInd);
        ChipBehavior spiked = chips.FirstOrDefault(chip => chip.Chip.Spiked);
        return spiked;
    }

    /// <summary>
    /// Available countdown chips with x above 5.
    /// </summary>
    public List<ChipBehavior> FindCountdownChipsForTutorial()
    {
        return _chips.Values.ToList().FindAll(chip => chip.IsAvailable && chip.Chip.MovesCount > 0 && chip.Chip.Position.x > 5);
    }

    /// <summary>
    /// The popup goes over the slot before the matched one, or slot 3 for -1. With the default
    /// layout, slot 4 gives slot 3 at x -4.23 + 3 × 1.426 = 0.048, scaled by 0.64 to 0.03072, and y
    /// 3.95 × 0.64 + 40 = 42.528.
    /// </summary>
    private void UpdateBonusScoreTray(int traySlot)
    {
        Vector3 scoreTextPosition = GetPositionInTray(traySlot >= 0 ? traySlot - 1 : 3) * SPRITE_LAYER_SCALE + new Vector3(0, ScoreTextEffectOffset, 0);
        UpdateBonusScore(scoreTextPosition, 0);
    }

    /// <summary>
    /// Every call here passes 0, so the score always comes from the combo in GetBonusScore.
    /// </summary>
    private void UpdateBonusScore(Vector2 pos, int scoreIn = 0)
    {
        int score = (scoreIn == 0) ? GetBonusScore() : scoreIn;
        GameWindow.Instance.CurrentScore += score;

        InstanceScoreFadeEffect(pos, score);
        AudioController.Instance.PlaySound(SoundType.GemMatchTray);
    }

    private void InstanceScoreFadeEffect(Vector3 position, int score)
    {
        GameObject instance = pool.GetObjectFromPool("Score", Vector3.zero, Quaternion.identity);
        instance.transform.SetParent(CanvasHintsParent.transform, false);
        instance.GetComponent<ScoreEffect>().SetCombo(score, _bonusHits);

        if (_bonusHits >= MIN_HIT_COUNT)
            instance.transform.position = position;
        else
            instance.transform.position = new Vector2(position.x * 1.25f, position.y * 1.25f);
    }

    /// <summary>
    /// Matches at 5, 6.5, 8 and 12 s score 200, 400 and 600, then 200 again, since 12 - 8 = 4 is
    /// not within the 3 s window.
    /// </summary>
    private int GetBonusScore()
    {
        if (Time.timeSinceLevelLoad - _addScoreLastTime < TimeBeforeResetBonusScore)
        {
            _bonusHits++;
            _currentBonusScore += FAST_BONUS_SCORE;
        }
        else
        {
            _bonusHits = 1;
            _currentBonusScore = DEFAULT_BONUS_SCORE;
        }

        _addScoreLastTime = Time.timeSinceLevelLoad;

        return _currentBonusScore;
    }

    private bool IsWin()
    {
        return _level.ChipsCount() == 0 && _tray.Count == 0;
    }

    /// <summary>
    /// Marks the level finished before anything else. On a win, the crack animation plays instead
    /// when the next level is hidden and the handler is not called; otherwise the handler runs
    /// after a 1 s delay. A loss calls the handler at once.
    /// </summary>
    public IEnumerator ShowLevelCompleteWindow(bool isWin)
    {
        _levelFinished = true;

        if (isWin)
        {
            //check for hidden
            if (!CompletedSeries())
            {
                crackAnim.Activate();
                yield break;
            }
            yield return new WaitForSeconds(SHOW_LEVEL_COMPLETE_DELAY);
        }

        if (_finishedGameHandler != null)
        {
            _finishedGameHandler(isWin);
        }
    }

    /// <summary>
    /// Marks any map, chest or quest at this level as Found if it was lower. passedToNextLevel is
    /// true only when there is neither map nor chest here and this is not the totem episode.
    /// </summary>
    private void SetMapAndChestState()
    {
        var mapPassed = LevelsStorage.Instance.GetMapForIndex(_episodeIndex, _levelIndex);
        var chestPassed = LevelsStorage.Instance.GetChestForIndex(_episodeIndex, _levelIndex);
        var questPassed = LevelsStorage.Instance.GetQuestForIndex(_episodeIndex, _levelIndex);
        GameStateManager.Instance.passedToNextLevel = mapPassed == null && chestPassed == null && !GameStateManager.Instance.isTotemEpisode;

        if (mapPassed != null && mapPassed.State < AddContentState.Found)
            mapPassed.State = AddContentState.Found;
        if (chestPassed != null && chestPassed.State < AddContentState.Found)
            chestPassed.State = AddContentState.Found;
        if (questPassed != null && questPassed.State < AddContentState.Found)
            questPassed.State = AddContentState.Found;
    }

    public void SetFinishedGameHandler(Action<bool> finishedGameHandler)
    {
        _finishedGameHandler = finishedGameHandler;
    }

    /// <summary>
    /// Recovers the episode and level indexes from StartLevelId and reloads with a usual start.
    /// </summary>
    public void Restart()
    {
        LevelsStorage.Instance.GetLevelParametersById(StartLevelId, ref _episodeIndex, ref _levelIndex);
        StartCoroutine(StartGame());
    }

    /// <summary>
    /// Advances within the same episode and reloads without a usual start, keeping StartLevelId.
    /// </summary>
    public void StartNextLevel()
    {
        _levelIndex++;
        GameStateManager.Instance.SelectedEpisode = _episodeIndex;
        GameStateManager.Instance.SelectedLevel = _levelIndex;
        GameWindow.Instance.IsPaused = false;
        StartCoroutine(StartGame(false));
    }

    #region Level completion, analytics, ED

    public bool IsFinishedLevel
    {
        get { return _levelFinished; }
    }
    public void SetFinishedLevel(bool newState)
    {
        _levelFinished = newState;
    }

    /// <summary>
    /// Completion analytics and map or chest states are only recorded the first time a level is
    /// completed, with the fail count plus one for this win; the result is reported on every call.
    /// </summary>
    public void CompleteLevel()
    {
        _levelFinished = true;
			
        if (!GameStateManager.Instance.IsCompleted(_levelId))
        {
            GameStateManager.Instance.SetLevelCompleted(_levelId);
            AnalyticsController.Instance.RegisterLevelCompleted(_episodeIndex,
                LevelsStorage.Instance.GetFakeIndex(_levelIndex),
                PlayerData.Instance.GetLevelFails(_levelId) + 1);
            SetMapAndChestState();
        }
        CheckFinished();

        AnalyticsController.Instance.RegisterLevelResult(_episodeIndex, LevelsStorage.Instance.GetFakeIndex(_levelIndex),
            GameWindow.Instance.GetTimeElapsed(),
            usedRevs,
            usedHammers,
            usedMagnets,
            usedShuffles,
            usedContinue,
            PlayerData.Instance.CoinsCount,
            PlayerData.Instance.ReverseBonusCount,
            PlayerData.Instance.HammerBonusCount,
            PlayerData.Instance.MagnetBonusCount,
            PlayerData.Instance.ShuffleBonusCount);
    }

    /// <summary>
    /// Returns false while a hidden level follows. Otherwise it completes this level and walks
    /// back, marking earlier levels completed while the level just checked is hidden: finishing
    /// hidden level 5 after hidden 4 and visible 3 marks 4, then 3, and stops because 3 is not
    /// hidden.
    /// </summary>
    private bool CompletedSeries()
    {
        if (!IsNextLevelHidden())
        {
            CompleteLevel();
            var hidden = LevelsStorage.Instance.GetLevelAddInfo(_episodeIndex, _levelIndex).Hidden;
            int index = 1;
            string tempLevel = "";

            while (hidden == true)
            {
                tempLevel = LevelsStorage.Instance.GetLevelId(_episodeIndex, _levelIndex - index);
                GameStateManager.Instance.SetLevelCompleted(tempLevel);

                hidden = LevelsStorage.Instance.GetLevelAddInfo(_episodeIndex, _levelIndex - index).Hidden;
                index++;
            }
            return true;
        }
        return false;
    }

    public void CheckFinished()
    {
        // Sets the PlayerPrefs flag once the completed episode count equals the episode count
        // minus 2.
        if (LevelsStorage.Instance.CompletedEpisodesCount() == LevelsStorage.Instance.EpisodeCount - 2)
        {
            PlayerPrefs.SetInt("GameFinished", 1);
        }
    }

    public bool IsNextLevelHidden()
    {
        // The bounds check comes first, so the last level of an episode never counts its next
        // level as hidden.
        return _levelIndex + 1 < LevelsStorage.Instance.LevelCount(_episodeIndex) && LevelsStorage.Instance.GetLevelAddInfo(_episodeIndex, _levelIndex + 1).Hidden;
    }

    public void ResetLevel()
    {
        _tray.Clear();
    }

    // Developer methods	
    public void LevelDeveloperPanel(bool isWin, int score)
    {
        // Forces a result: for timed levels the score becomes the elapsed time, less 2 on a win
        // when above 2 (10 becomes 8); otherwise it becomes the score.
        if (GameWindow.Instance.LevelType == LevelType.StarsForTime)
        {
            if (isWin && score > 2)
                score -= 2;
            GameWindow.Instance.TimeElapsed = score;
        }
        else
        {
            GameWindow.Instance.CurrentScore = score;
        }
        StartCoroutine(ShowLevelCompleteWindow(isWin));
    }

    #endregion

    /// <summary>
    /// Pooled effect under the field parent, handed back after 0.4 s.
    /// </summary>
    private void ShowChipDisappear(Vector2 position)
    {
        GameObject disappear = pool.GetObjectFromPool("Disappear", Vector3.zero, Quaternion.identity);
        disappear.transform.SetParent(ChipsParentTransform, false);
        disappear.transform.position = position;
        disappear.transform.localScale = Vector3.one;

        LeanTween.delayedCall(0.4f, () =>
        {
            pool.ReturnObjectToPool(disappear);
        });
    }

    /// <summary>
    /// Pooled burst with a random rotation, handed back after 0.2 s.
    /// </summary>
    private void ShowChipBoom(Vector2 position)
    {
        GameObject chipBoom = pool.GetObjectFromPool("ChipBoom", Vector3.zero, Quaternion.identity);
        chipBoom.transform.SetParent(ChipsParentTransform, false);
        chipBoom.transform.position = position;
        chipBoom.transform.localEulerAngles = new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f));

        LeanTween.delayedCall(0.2f, () =>
        {
            pool.ReturnObjectToPool(chipBoom);
        });
    }

    private void ResetAnalyticsValues()
    {
        usedRevs = 0;
        usedMagnets = 0;
        usedHammers = 0;
        usedShuffles = 0;
        usedContinue = 0;
    }

    

    public void OnRemoveGroupFromTray()
    {
        if (OnRemoveGroup != null)
        {
            OnRemoveGroup();
        }
    }

    /// <summary>
    /// Cell (2, 1) on layer 0 is at (-4.5128, 1.57); on layer 1 it shifts to (-3.8728, 0.97), by
    /// +0.64 in x and -0.64 + 0.04 in y. z is always 90.
    /// </summary>
    public Vector3 GetPosition(int x, int y, int layer)
    {
        float layerDepth = LAYER_OFFSET * layer;
        if (layer % 2 == 0)
        {
            return new Vector3(POS_ZERO_X + x * OFFSET_X, POS_ZERO_Y + y * OFFSET_Y + layerDepth, 90f);
        }
        else
        {
            return new Vector3(POS_ZERO_X + x * OFFSET_X + ODD_X, POS_ZERO_Y + y * OFFSET_Y + ODD_Y + layerDepth, 90f);
        }
    }

    /// <summary>
    /// Slots run left to right in one row: slot 2 is at x -4.23 + 2 × 1.426 = -1.378.
    /// </summary>
    public Vector3 GetPositionInTray(int slot)
    {
        return new Vector3(TRAY_POS_ZERO_X + slot * TRAY_OFFSET_X, TRAY_POS_ZERO_Y, 90f);
    }

    /// <summary>
    /// Switches to a smaller tray layout; it affects only positions and scales computed after the
    /// call.
    /// </summary>
    public void SetMinTrayCoords()
    {
        TRAY_POS_ZERO_X = -3.61f;
        TRAY_POS_ZERO_Y = 4.09f;
        TRAY_OFFSET_X = 1.219f;
        TRAY_SCALE = new Vector3(0.45f, 0.45f, 1f);
    }

    public void AnimChainsExplosion(ChipBehavior chipBehavior)
    {
        GameObject effect = pool.GetObjectFromPool("ChainExplosion", Vector3.zero, Quaternion.identity);
        effect.transform.SetParent(chipBehavior.gameObject.transform);
        effect.transform.localScale = Vector3.one;
        effect.transform.localPosition = new Vector2(0f, 0.5f);
        effect.GetComponent<AnimationCustomEnd>().SetHandler(() =>
        {
            pool.ReturnObjectToPool(effect);
        });
    }

    /// <summary>
    /// Offset and size follow the chip's scale, and onFinish runs before the effect goes back to
    /// the pool.
    /// </summary>
    public void AnimHammerEffect(Transform chip, Action onFinish)
    {
        GameObject effect = pool.GetObjectFromPool("HammerUse", Vector3.zero, Quaternion.identity);
        var offset = new Vector3(0.11f, -0.37f, 1f) * chip.localScale.x;
        var scale = new Vector3(1.8f, 1.8f, 1f) * chip.localScale.x;
        effect.transform.SetParent(chip.parent);
        effect.transform.localScale = scale;
        effect.transform.localPosition = chip.localPosition + offset;
        effect.GetComponent<AnimationCustomEnd>().SetHandler(() =>
        {
            if (onFinish != null)
            {
                onFinish();
            }
            pool.ReturnObjectToPool(effect);
        });
    }

    /// <summary>
    /// The pooled prefab name is type with "Explosion" appended; when it ends, the hammer tutorial
    /// event is raised if set.
    /// </summary>
    public void AnimChipContentExplosion(Transform chip, string type, Vector3 offsetIn, float angle = 0f)
    {
        GameObject effect = pool.GetObjectFromPool(type + "Explosion", Vector3.zero, Quaternion.Euler(0f, 0f, angle));

        var offset = new Vector3(0f, 0.5f, 0f) * chip.localScale.x;

        effect.transform.SetParent(chip.parent);
        effect.transform.localScale = chip.localScale;
        effect.transform.localPosition = chip.localPosition + offset + offsetIn;
        effect.GetComponent<AnimationCustomEnd>().SetHandler(() =>
        {
            if (BoostersController.Instance.OnHammerUsedTutorial != null)
            {
                BoostersController.Instance.OnHammerUsedTutorial();
            }
            pool.ReturnObjectToPool(effect);
        });
    }

    public void AnimCountdown(Transform parent, Sprite spriteBefore, Sprite spriteAfter)
    {
        GameObject effect = pool.GetObjectFromPool("CountdownEffect", Vector3.zero, Quaternion.identity);

        effect.transform.SetParent(parent, false);
        effect.transform.localScale = Vector2.one;
        effect.GetComponent<CountdownEffect>().Appear(spriteBefore, spriteAfter, () =>
        {
            pool.ReturnObjectToPool(effect);
        });
    }

    /// <summary>
    /// Among available chips, those with chains, links, countdowns or spikes are highlighted and
    /// the rest are made unavailable; false undoes it. The lists are not cleared before adding, so
    /// calls should alternate true and false.
    /// </summary>
    public void DisableChipsForHammer(bool value)
    {
        if (value)
        {
            foreach (var chip in _chips.Values)
            {
                if(chip.IsAvailable)
                    if (chip.Chip.Chains > 0 || chip.Chip.Linked != Chip.LinkedSide.NONE || chip.Chip.MovesCount > 0 || chip.Chip.Spiked)
                        chipsToHighlight.Add(chip);
                    else
                        chipsToDisable.Add(chip);
            }
            chipsToDisable.ForEach(c => c.SetAvailable(false, true));
            chipsToHighlight.ForEach(c => c.SetEffectState(true));
        }
        else
        {
            EnableDisabledChips();
        }
    }
    /// <summary>
    /// Only tray chips change: gold or chained ones are made unavailable and the rest highlighted;
    /// field chips stay as they are.
    /// </summary>
    public void DisableChipsForMagnet(bool value)
    {
        if (value)
        {
            foreach (var chip in _chips.Values)
            {
                if (chip.InsideTray)
                {
                    if (chip.Chip.Type == ChipType.CHIP_GOLD || chip.Chip.Chains > 0)
                        chipsToDisable.Add(chip);
                    else
                        chipsToHighlight.Add(chip);
                }
                    
            }
            chipsToDisable.ForEach(c => c.SetAvailable(false, true));
            chipsToHighlight.ForEach(c => c.SetEffectState(true));
        }
        else
        {
            EnableDisabledChips();
        }
    }

    /// <summary>
    /// Undoes both lists and empties them, so the next Disable call starts fresh.
    /// </summary>
    private void EnableDisabledChips()
    {
        chipsToDisable.ForEach(c => c.SetAvailable(true, true));
        chipsToHighlight.ForEach(c => c.SetEffectState(false));
        chipsToDisable.Clear();
        chipsToHighlight.Clear();
    }
}
