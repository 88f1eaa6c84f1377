/*
 * ChipBehavior is the scene object for one Chip. Init copies the chip's modifiers into renderers
 * and local counters, positions the object by layer, and subscribes to the GameManager events that
 * drive countdowns, spikes and chains. A tap goes from OnPointerDown to MoveByClick, which asks
 * GameManager to put the chip into the tray; a countdown reaching zero makes the same request
 * without the user. The counters are written back into the Chip so its data matches what is drawn.
 * OnEnable clears per-use state and OnDisable removes every handler, so Init must follow each
 * enable.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChipBehavior : MonoBehaviour, IPointerDownHandler
{
	[SerializeField] private SpriteRenderer _spriteRenderer;

	[SerializeField] private GameObject lockImageRight;
	[SerializeField] private GameObject lockImageLeft;
	[SerializeField] private GameObject lockImageTop;
	[SerializeField] private GameObject lockImageBottom;

	[SerializeField] private SpriteRenderer _contentRenderer;

	[SerializeField] private SpriteRenderer _countdownRenderer;

	[SerializeField] private SpriteRenderer _spikesRenderer;

	[SerializeField] private SpriteRenderer _chainsRenderer;

	[SerializeField] private SpriteRenderer _chameleonRenderer;

	[SerializeField] private GameObject selectEffect;

	/// <summary>
	/// _grey marks chips made unavailable through SetAvailable; _dark marks chips darkened through
	/// SetDarkColor.
	/// </summary>
	private Color _grey = new Color(0.6f, 0.6f, 0.6f, 1f);
	private Color _dark = new Color(0.4f, 0.4f, 0.4f, 1f);
	private int _movesLeft;
	private bool _spikesActive;
	private int _chainsLeft;
	private const float OFF = 1f;
	/// <summary>
	/// Set by the first other-chip click after enable, so that click does not reduce the countdown.
	/// </summary>
	private bool PassedCounter;

	/// <summary>
	/// Local positions of the selection effect for an unlinked, a bottom-linked and a right-linked
	/// chip.
	/// </summary>
	private Vector3 effectCenterPos = new Vector3(-0.05f, 0.1f, 0f);
	private Vector3 effectBottomPos = new Vector3(-0.05f, -1.1f, 0f);
	private Vector3 effectRightPos = new Vector3(1.2f, 0.1f, 0f);

	private Vector3 _origScale;

	public ChipBehavior()
	{
		LayerIndex =-1;
		IsAvailable = true;
	}

	public Chip Chip { get; private set; }
	public int LayerIndex { get; private set; }
	public int X { get; private set; }
	public int Y { get; private set; }
	public int Id { get; private set; }
	public bool InsideTray { get; set; }
	public int OrderInTray { get; set; }
	public bool IsAvailable { get; private set; }
	private ChipType NextChipType { get; set; }
	private bool IsClickable { get; set; }
	public bool MovingByClick { get; set; }
	public ChipMove ChipMove { get; private set; }
	
	// MONOBEHAVIOUR METHODS

	private void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();
		// Saved here and restored on every enable, because ChipMove animations change localScale.
		_origScale = transform.localScale;
		ChipMove = GetComponent<ChipMove>();
	}

	private void OnEnable()
	{
		transform.localScale = _origScale;

		Id = -1;
		OrderInTray = -1;
		LayerIndex = -1;
		InsideTray = false;
		Chip = null;
		IsAvailable = true;
		IsClickable = false;
		PassedCounter = false;
	}

	private void OnDisable()
    {
		// Removing a delegate that was never added does nothing, so every handler is removed
		// whether or not this chip subscribed it.
		SetUnlocked();
		GameManager.Instance.OnChipClick -= UpdateMovesCount;
		GameManager.Instance.OnChipClick -= RevertSpikes;
		GameManager.Instance.OnChipEndMove -= UpdateMovesCountOnEnd;
		GameManager.Instance.OnRemoveGroup -= OnTrayRemoveGroup;
    }

	// PUBLIC METHODS

	public void Init(Chip chip, int id, int layerIndex = -1)
	{
		// A negative id keeps the current Id, which OnEnable has set to -1.
		if (id >= 0)
		{
			Id = id;
		}
		// Chip must be assigned before the Set*Data calls, because they write their counters back
		// into it.
		Chip = chip;
		LayerIndex = layerIndex;
		_spriteRenderer.sprite = SpritesSource.Instance.GetSprite(chip.Type, GameManager.Instance.LevelId);
		_spriteRenderer.color = Color.white;
		SetContentData(chip.Content);
		SetMovesData(chip.MovesCount);
		SetSpikesData(chip.Spiked);
		SetChainsData(chip.Chains);
		SetChameleonData(chip.Chameleon);

		SetCoordsAccordingChip(0f);
		SetSortingLayer("MovingChip");
		// Each layer owns four sorting slots: the chip itself, then content and chameleon at +1,
		// the lock at +2, and countdown, spikes and chains at +3. Layer 2 uses 8 to 11 and layer 1
		// stops at 7, so overlays of a lower layer never cover a higher chip.
		SetSortingOrder(layerIndex * 4);
		SetLinked(chip.Linked);
		
		// Group-removal events are only needed when the chip starts with at least one chain.
		if (_chainsLeft > 0)
		{
			GameManager.Instance.OnRemoveGroup += OnTrayRemoveGroup;
		}
	}

	public void SetNewType(ChipType newType)
	{
		Chip.Type = newType;
		// Only the main sprite changes; the modifier sprites stay as they are.
		_spriteRenderer.sprite = SpritesSource.Instance.GetSprite(Chip.Type, GameManager.Instance.LevelId);
	}
	
	public void SetCoordsAccordingChip(float time = 0f)
	{
		X = Chip.Position.x;
		Y = Chip.Position.y;
		// With time 0 the tween jumps straight to the layer-aware position from GameManager.
		LeanTween.moveLocal(gameObject, GameManager.Instance.GetPosition(X, Y, LayerIndex), time).setEase(LeanTweenType.easeInOutQuad);
	}

	public void SetDarkColor(bool dark)
	{
		// Darkening also blocks taps, and removing it makes the chip clickable again.
		_spriteRenderer.color = dark ? _dark : Color.white;
		SetInteractable(!dark);
	}

	public void SetInteractable(bool interactable)
	{
		IsClickable = interactable;
	}

	public void SetAvailable(bool available, bool interactable = true)
	{
		// Greys every renderer of an unavailable chip. With interactable false, IsClickable keeps
		// its previous value.
		IsAvailable = available;
		_spriteRenderer.color = available ? Color.white : _grey;
		_contentRenderer.color = available ? Color.white : _grey;
		_countdownRenderer.color = available ? Color.white : _grey;
		_spikesRenderer.color = available ? Color.white : _grey;
		_chainsRenderer.color = available ? Color.white : _grey;
		_chameleonRenderer.color = available ? Color.white : _grey;

		if (interactable)
		{
			IsClickable = available;
		}
	}
	
	public void SetLinked(Chip.LinkedSide linked)
	{
		// Locks draw at +2, between the content and the counter overlays.
		var sortingOrder = LayerIndex * 4 + 2;
		
		switch (linked)
        {
            case Chip.LinkedSide.LEFT:
				lockImageLeft.SetActive(true);
				lockImageLeft.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                break;
            case Chip.LinkedSide.RIGHT:
				lockImageRight.SetActive(true);
				lockImageRight.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                break;
            case Chip.LinkedSide.TOP:
				lockImageTop.SetActive(true);
				lockImageTop.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                break;
            case Chip.LinkedSide.BOTTOM:
				lockImageBottom.SetActive(true);
				lockImageBottom.GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
                break;
            default:
                // Do nothing.
                break;
        }
    }

	/// <summary>
	/// Hides all four lock sprites. Only with setChipProperty does it also clear the Chip's link,
	/// so OnDisable hides the locks without changing level data.
	/// </summary>
	public void SetUnlocked(bool setChipProperty = false)
	{
		lockImageLeft.SetActive(false);
		lockImageRight.SetActive(false);
		lockImageTop.SetActive(false);
		lockImageBottom.SetActive(false);

		if (setChipProperty == true) {
			Chip.Linked = Chip.LinkedSide.NONE;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// When an active booster claims a tap on an available chip, CheckForActiveBoosters returns
		// true and the tap ends here.
		if (IsAvailable == true && BoostersController.Instance.CheckForActiveBoosters(this)) {
			return;
		}

		// Only board chips that are clickable and not already heading to the tray react; active
		// spikes refuse the move with a blocked sound.
		if (!InsideTray && IsClickable && !MovingByClick)
		{
			if (_spikesActive)
			{
				Singleton<AudioController>.Instance.PlaySound(SoundType.Blocked, false);
			}
			else
			{
				MoveByClick(true);
			}
		}
	}

	public Sprite GetChipSprite()
	{
		return _spriteRenderer.sprite;
	}

	/// <summary>
	/// Same offsets as in Init: content and chameleon at +1, counters at +3; the lock sprites are
	/// ordered separately in SetLinked.
	/// </summary>
	public void SetSortingOrder(int order)
	{
		_spriteRenderer.sortingOrder = order;
		_contentRenderer.sortingOrder = order + 1;
		_chameleonRenderer.sortingOrder = order + 1;
		_countdownRenderer.sortingOrder = order + 3;
		_spikesRenderer.sortingOrder = order + 3;
		_chainsRenderer.sortingOrder = order + 3;
	}

	public int GetSortingOrder() {
		return _spriteRenderer.sortingOrder;
	}

	public void SetLowestOrder()
	{
		// -5 lies below every layer's range, because layer 0 starts at 0.
		SetSortingOrder(-5);
	}

	public void SetCorrectOrder()
	{
		 SetSortingOrder(LayerIndex * 4);
	}

	public void SetContentData(ChipContentType contentType)
	{
		_contentRenderer.sprite = SpritesSource.Instance.GetContentSprite(contentType);
	}

	// PRIVATE METHODS

	private	void SetMovesData(int movesCount)
	{
		// Maps the stored value to moves left: -1 gives 0 (no countdown), 0 gives five moves, and
		// any other n gives n. For example, a stored 3 gives 3 and shows the 3 sprite.
		if (movesCount < 0)
		{
			_movesLeft = 0;
		}
		else if (movesCount == 0)
		{
			_movesLeft = 5;
		}
		else
		{
			_movesLeft = movesCount;
		}

		UpdateMovesData();

		// Only countdown chips listen for clicks and for the end of moves.
		if (_movesLeft > 0)
		{
			GameManager.Instance.OnChipClick += UpdateMovesCount;
			GameManager.Instance.OnChipEndMove += UpdateMovesCountOnEnd;
		}
	}
	
	private void UpdateMovesCount(ChipBehavior chipBehavior)
	{
		// Runs on every chip click. Tapping this chip itself clears its countdown. For other
		// clicks, a board chip with moves left skips the first click after enable and then counts
		// down: starting at 2, three clicks leave 2, 1 and 0.
		if (chipBehavior == this) {
			_movesLeft = 0;
			UpdateMovesData ();
			return;
		}
		 
		if (IsAvailable && _movesLeft > 0 && !InsideTray)
		{
			if (PassedCounter == false) {
				PassedCounter = true;
				return;
			}
			--_movesLeft;
			GameManager.Instance.AnimCountdown(gameObject.transform, _countdownRenderer.sprite, SpritesSource.Instance.GetCountdownSprite(_movesLeft));
			UpdateMovesData();
		}
	}

	private void UpdateMovesCountOnEnd(ChipBehavior chipBehavior)
	{
		// After any chip finishes moving, an available board chip whose countdown has reached 0
		// sends itself to the tray 0.1 seconds later, unless it is already moving there.
		if (IsAvailable && !InsideTray && _movesLeft <= 0 && MovingByClick == false) {	

			Invoke("MoveByCountdown", 0.1f);
		}
	}

	private void UpdateMovesData()
	{
		// Copies the live counter into the Chip so its data follows the display; at 0 the Chip
		// stores -1 (no countdown) and the countdown sprite is hidden.
		Chip.MovesCount = _movesLeft > 0 ? _movesLeft : -1;
		_countdownRenderer.gameObject.SetActive(_movesLeft > 0);
		if (_movesLeft > 0)
		{
			_countdownRenderer.sprite = SpritesSource.Instance.GetCountdownSprite(_movesLeft);
		}
	}
	
	private void MoveByCountdown()
	{
		MoveByClick(false);
	}
	
	private void MoveByClick(bool byUser)
	{
		// Set before the request so the countdown and spike handlers skip this chip meanwhile; if
		// the tray refuses, it is cleared so the chip can be tapped again.
		MovingByClick = true;
		if(!GameManager.Instance.TryToAddChipToTray(Id, Chip, LayerIndex, this, byUser))
		{
			MovingByClick = false;
		}
	}

	private void SetSpikesData(bool isSpiked)
	{
		if (!isSpiked)
		{
			_spikesActive = false;
			_spikesRenderer.gameObject.SetActive(false);
		}
		else
		{
			// A spiked chip starts active or inactive with equal chance, then flips on every other
			// chip's click.
			_spikesActive = UnityEngine.Random.Range(0, 2) == 0 ? false : true;

			_spikesRenderer.sprite = SpritesSource.Instance.GetSpikesSprite(_spikesActive);
			_spikesRenderer.gameObject.SetActive(true);
			GameManager.Instance.OnChipClick += RevertSpikes;
		}
	}

	public void SetSpikesActive()
	{
		// Turns the spikes on without subscribing RevertSpikes.
		_spikesActive = true;
		_spikesRenderer.sprite = SpritesSource.Instance.GetSpikesSprite(_spikesActive);
	}
	
	private void RevertSpikes(ChipBehavior chipBehavior)
	{
		// Only board chips that are not moving flip; the clicked chip itself keeps its state.
		if (!InsideTray && !MovingByClick && chipBehavior != this)
		{
			_spikesActive = !_spikesActive;
			_spikesRenderer.sprite = SpritesSource.Instance.GetSpikesSprite(_spikesActive);
		}
	}

	private void SetChainsData(int chains)
	{
		_chainsLeft = chains;
		UpdateChainsData();
	}

	private void OnTrayRemoveGroup()
	{
		// Each group removed from the tray breaks one chain on every chained chip that is already
		// in the tray.
		if (InsideTray && _chainsLeft > 0)
		{
			--_chainsLeft;
			UpdateChainsData();
			GameManager.Instance.AnimChipContentExplosion(transform, "Chain", Vector3.zero, 0f);
		}
	}
	
	private void UpdateChainsData()
	{
		Chip.Chains = _chainsLeft;
		_chainsRenderer.gameObject.SetActive(_chainsLeft > 0);
		if (_chainsLeft > 0)
		{
			_chainsRenderer.sprite = SpritesSource.Instance.GetChainSprite(_chainsLeft);
		}
	}

	public void SetChameleonData(bool isChameleon)
	{
		_chameleonRenderer.gameObject.SetActive(isChameleon);
	}

	public void SetNextChipType(ChipType type, string levelId)
	{
		NextChipType = type;
		_chameleonRenderer.sprite = SpritesSource.Instance.GetSprite(type, levelId);
	}

	public void ApplyNextChipType(string levelId)
	{
		Chip.Type = NextChipType;
		_spriteRenderer.sprite = SpritesSource.Instance.GetSprite(Chip.Type, levelId);
	}

	public bool HasContent()
	{
		// Counts countdown, spikes, chains and links only; content and chameleon are not included.
		return Chip.MovesCount > -1 || Chip.Spiked || Chip.Chains > 0 || Chip.Linked != Chip.LinkedSide.NONE;
	}

	public void CleanChip()
	{
		// Strips spikes and links completely, removes one chain and drops any countdown, playing
		// an effect for each. It then re-runs the Set*Data methods so the renderers match the
		// changed Chip.
		if (Chip.Spiked) {
			Chip.Spiked = false;
			_spikesActive = false;
			GameManager.Instance.AnimChipContentExplosion(transform, "Spike", Vector3.zero, 0f);
		}
		
		if (Chip.Chains > 0)
		{
			Chip.Chains--;
			GameManager.Instance.AnimChipContentExplosion(transform, "Chain", Vector3.zero, 0f);
		}
			
		if (Chip.Linked != Chip.LinkedSide.NONE)
		{
			Vector3 offset = Vector3.zero;
			float angle = 0;
			// Vertical links rotate the effect 90 degrees and shift it one unit up or down;
			// horizontal links shift it left or right at angle 0.
			GetEffectOffset(Chip.Linked, ref offset, ref angle);
			GameManager.Instance.AnimChipContentExplosion(transform, "Linked", offset, angle);
			Chip.Linked = Chip.LinkedSide.NONE;
		}
		
		Chip.MovesCount = -1;
		GameManager.Instance.OnChipClick -= UpdateMovesCount;
		GameManager.Instance.OnChipEndMove -= UpdateMovesCountOnEnd;
		GameManager.Instance.OnChipClick -= RevertSpikes;
		// With -1, SetMovesData shows no countdown and adds no handlers.
		SetMovesData(Chip.MovesCount);
		// Spiked is false at this point, so the spikes are hidden and RevertSpikes is not added
		// again.
		SetSpikesData(Chip.Spiked);
		SetChainsData(Chip.Chains);
		SetUnlocked(true);
	}

	private void GetEffectOffset(Chip.LinkedSide side, ref Vector3 offset, ref float angle)
	{
		// Horizontal sides leave angle untouched, so the caller's 0 is kept.
		switch (side)
        {
            case Chip.LinkedSide.BOTTOM:
                offset = new Vector2(0, -1);
				angle = 90;
                break;
            case Chip.LinkedSide.TOP:
                offset = new Vector2(0, 1);
				angle = 90;
                break;
            case Chip.LinkedSide.LEFT:
                offset = new Vector2(-1, 0);
                break;
            case Chip.LinkedSide.RIGHT:
                offset = new Vector2(1, 0);
                break;
            default:
                offset = Vector2.zero;
                break;
        }
	}

	public void SetEffectState(bool state)
	{
		// The selection effect is centred by default and moved for bottom or right links. For top
		// or left links it is switched off whatever state is passed.
		var pos = effectCenterPos;
		if (Chip != null)
		{
			switch (Chip.Linked)
	        {
	            case Chip.LinkedSide.BOTTOM:
					pos = effectBottomPos;
	                break;
	            case Chip.LinkedSide.TOP:
					state = false;
	                break;
	            case Chip.LinkedSide.LEFT:
					state = false;
	                break;
	            case Chip.LinkedSide.RIGHT:
					pos = effectRightPos;
	                break;
	        }
		}
		selectEffect.transform.localPosition = pos;
		selectEffect.SetActive(state);
	}

	public void SetSortingLayer(string layerName)
	{
		// Only the main renderer is checked, because all six renderers are only ever set together
		// here.
		if (_spriteRenderer.sortingLayerName != layerName)
		{
			_spriteRenderer.sortingLayerName = layerName;
			_contentRenderer.sortingLayerName = layerName;
			_chameleonRenderer.sortingLayerName = layerName;
			_countdownRenderer.sortingLayerName = layerName;
			_spikesRenderer.sortingLayerName = layerName;
			_chainsRenderer.sortingLayerName = layerName;
		}	
	}
}
