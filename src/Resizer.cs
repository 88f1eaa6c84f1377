/*
 * Positions and zooms the game field, moving and scaling the chips parent, field background,
 * cracks and fake floor together. AlignField centres the field vertically from the rows and layers
 * of the level's chips. When its instant tweens complete, it records those positions as origins,
 * and the zoom methods work only after that. EnlargeChips works out how far the chips can grow
 * inside a fixed grid window and tweens to scale 1.1 or 1.2 with a shift; the Diminish methods
 * tween back to the stored origins. Zoom follows PlayerData's ZoomActive setting through its
 * change event, and the screen is locked while a zoom tween runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Resizer : MonoBehaviour
{
    public static Resizer Instance;
    [SerializeField]
    private GameObject ChipsParent;
    [SerializeField]
    private RectTransform GameFieldBackground;
    [SerializeField]
    private RectTransform Cracks;
    [SerializeField]
    private GameObject FakeFloor;
    [SerializeField]
    private ScreenShaker screenShaker;

    /// <summary>
    /// Current zoom step, an index into enlScale: 0 is normal, 1 and 2 are enlarged. It changes
    /// only when a zoom tween completes.
    /// </summary>
    private int enlState = 0;

    private Vector2 chipsParentOrigScale;
    private Vector2 fieldBackOrigScale;
    private Vector2 cracksOrigScale;
    private Vector2 fakeFloorOrigScale;

    private Vector2 chipsParentOrigin;
    private Vector2 fieldBackOrigin;
    private Vector2 cracksOrigin;
    private Vector2 fakeFloorOrigin;

    private float[] enlScale = new float[] { 1f, 1.1f, 1.2f };
    private float zoomTime = 0.4f;
    private float hiddenTime = 0.05f;

    private bool inited = false;

    private const float OFFSET_DEF = -0.7899995f;
    private const float OFFSET_BCK = 59.26f;

    /// <summary>
    /// Grid window of chip coordinates the zoomed field must stay inside. Screens with a ratio
    /// under 1.5 lose one column on each side in Awake.
    /// </summary>
    private int maxPossibleX = 12;
    private int minPossibleX = -1;
    private int maxPossibleY = 6;
    private int minPossibleY = -1;

    /// <summary>
    /// World distance per grid step: the chips parent and fake floor move by offsetParent, while
    /// the background and cracks move by offsetBack. Each is multiplied by the x and y steps from
    /// GetChipsScale.
    /// </summary>
    float offsetParent = 0.3f;
    float offsetBack = 16.6f;

    #region MonoBehaviour methods
    void Awake()
    {
        Instance = this;
        if (WindowManager.Instance.ScreenRatio < 1.5)
        {
            minPossibleX++;
            maxPossibleX--;
        }
        // Scales are captured before any zoom, and every zoom multiplies or restores these values.
        chipsParentOrigScale = ChipsParent.transform.localScale;
        fieldBackOrigScale = GameFieldBackground.transform.localScale;
        cracksOrigScale = Cracks.transform.localScale;
        fakeFloorOrigScale = FakeFloor.transform.localScale;
    }

    void OnEnable()
    {
        PlayerData.Instance.UpdateZoomActive += UpdateChipsZoom;
    }

    void OnDisable()
    {
        PlayerData.Instance.UpdateZoomActive -= UpdateChipsZoom;
    }
    #endregion

    #region Public API
    public void AlignField()
    {
        List<KeyValuePair<Chip, int>> chips = GameManager.Instance.Level.GetAllChips().ToList();
        // Rows count down the screen, so the bottom row has the largest y.
        int bottomRow = chips.Max((KeyValuePair<Chip, int> chip) => { return chip.Key.Position.y; });
        int topRow = chips.Min((KeyValuePair<Chip, int> chip) => { return chip.Key.Position.y; });

        List<KeyValuePair<Chip, int>> bottomRowChips = chips.FindAll((KeyValuePair<Chip, int> chip) => { return chip.Key.Position.y == bottomRow; });
        List<KeyValuePair<Chip, int>> topRowChips = chips.FindAll((KeyValuePair<Chip, int> chip) => { return chip.Key.Position.y == topRow; });

        int bottomLayer = 1;
        // bottomLayer is 1 when any chip in the bottom row sits on an odd layer, else 0.
        if (bottomRowChips.FindAll((chip => { return chip.Value % 2 == 1; })).Count == 0)
        {
            bottomLayer = 0;
        }
        // If the top row has an even-layer chip, odd layers are ignored when picking its top
        // layer.
        if (topRowChips.FindAll((chip => { return chip.Value % 2 == 0; })).Count > 0)
        {
            topRowChips.RemoveAll((chip => { return chip.Value % 2 == 1; }));
        }

        int topLayer = topRowChips.Max((KeyValuePair<Chip, int> chip) => { return chip.Value; });

        // Only the y of these positions is used, for the bottom and top occupied rows at the
        // chosen layers.
        float oldMinY = GameManager.Instance.GetPosition(0, bottomRow, bottomLayer).y;
        float oldMaxY = GameManager.Instance.GetPosition(0, topRow, topLayer).y;

        // The parent's y is the constant offset minus both extreme row heights, divided by four;
        // the background follows in its own units. With both extremes at 0, the parent goes to
        // about -0.197 and the background to about -0.197 × 59.26 - 16 ≈ -27.7.
        float newParentY = (OFFSET_DEF - oldMaxY - oldMinY) / 4;
        float newBackY = newParentY * OFFSET_BCK - 16;

        LeanTween.moveLocalY(ChipsParent, newParentY, 0);
        LeanTween.moveY(GameFieldBackground, newBackY, 0);
        LeanTween.moveY(Cracks, newBackY, 0);
        // This tween's completion records the new positions as origins for later zooming and
        // shaking.
        LeanTween.moveLocalY(FakeFloor, newParentY, 0).setOnComplete(SetInitialCoords);
    }

    private void SetInitialCoords()
    {
        chipsParentOrigin = ChipsParent.transform.localPosition;
        fieldBackOrigin = GameFieldBackground.anchoredPosition;
        cracksOrigin = Cracks.anchoredPosition;
        fakeFloorOrigin = FakeFloor.transform.localPosition;
        inited = true;

        screenShaker.UpdateOrigins();
    }

    private bool IsInited()
    {
        if (inited)
        {
            return true;
        }
        // Until AlignField's tweens have completed, enlarging is retried every 0.1 s.
        LeanTween.delayedCall(0.1f, EnlargeChips);
        return false;
    }

    public void EnlargeChips()
    {
        if (!IsInited())
        {
            return;
        }

        Vector3 chipsScale = GetChipsScale();
        // z is the allowed zoom step (0 to 2). Nothing happens unless it exceeds the current step,
        // so this call never shrinks the field and repeats at the same step are ignored.
        if ((int)chipsScale.z <= enlState)
        {
            return;
        }

        int enlAmount = (int)chipsScale.z;

        // OnEnlargeAnimEnd releases this lock and stores the new step when the chips parent's
        // scale tween finishes.
        ScreenLock.Instance.Activate(false);

        LeanTween.scale(ChipsParent, chipsParentOrigScale * enlScale[enlAmount], zoomTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { OnEnlargeAnimEnd(enlAmount); });
        LeanTween.scale(GameFieldBackground, fieldBackOrigScale * enlScale[enlAmount], zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(Cracks, cracksOrigScale * enlScale[enlAmount], zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(FakeFloor, fakeFloorOrigScale * enlScale[enlAmount], zoomTime).setEase(LeanTweenType.easeOutBack);


        // Positions shift from the origins by the x and y steps; an x step of -2 moves the chips
        // parent 0.6 left and the background 33.2 left.
        LeanTween.moveLocalX(ChipsParent, chipsParentOrigin.x + chipsScale.x * offsetParent, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocalY(ChipsParent, chipsParentOrigin.y + chipsScale.y * offsetParent, zoomTime).setEase(LeanTweenType.easeOutBack);

        LeanTween.moveX(GameFieldBackground, fieldBackOrigin.x + chipsScale.x * offsetBack, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveY(GameFieldBackground, fieldBackOrigin.y + chipsScale.y * offsetBack, zoomTime).setEase(LeanTweenType.easeOutBack);

        LeanTween.moveX(Cracks, cracksOrigin.x + chipsScale.x * offsetBack, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveY(Cracks, cracksOrigin.y + chipsScale.y * offsetBack, zoomTime).setEase(LeanTweenType.easeOutBack);

        LeanTween.moveLocalX(FakeFloor, fakeFloorOrigin.x + chipsScale.x * offsetParent, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocalY(FakeFloor, fakeFloorOrigin.y + chipsScale.y * offsetParent, zoomTime).setEase(LeanTweenType.easeOutBack);
    }

    public void DiminishChips(bool resizeStack = true)
    {
        // Already at normal size, so no tween runs and the screen is not locked.
        if (enlState == 0)
        {
            return;
        }

        ScreenLock.Instance.Activate(false);

        LeanTween.scale(ChipsParent, chipsParentOrigScale, zoomTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { OnEnlargeAnimEnd(0); });
        LeanTween.scale(GameFieldBackground, fieldBackOrigScale, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(Cracks, cracksOrigScale, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(FakeFloor, fakeFloorOrigScale, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocal(ChipsParent, chipsParentOrigin, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(GameFieldBackground, fieldBackOrigin, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(Cracks, cracksOrigin, zoomTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocal(FakeFloor, fakeFloorOrigin, zoomTime).setEase(LeanTweenType.easeOutBack);
    }

    public void DiminishForHidden()
    {
        // A quick reset over 0.05 s with no screen lock. The fake floor is left to
        // DiminishFakeFloor.
        LeanTween.scale(ChipsParent, chipsParentOrigScale, hiddenTime).setEase(LeanTweenType.easeOutBack).setOnComplete(() => { OnEnlargeAnimEnd(0); });
        LeanTween.scale(GameFieldBackground, fieldBackOrigScale, hiddenTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.scale(Cracks, cracksOrigScale, hiddenTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocal(ChipsParent, chipsParentOrigin, hiddenTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(GameFieldBackground, fieldBackOrigin, hiddenTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.move(Cracks, cracksOrigin, hiddenTime).setEase(LeanTweenType.easeOutBack);
    }

    public void DiminishFakeFloor()
    {
        LeanTween.scale(FakeFloor, fakeFloorOrigScale, hiddenTime).setEase(LeanTweenType.easeOutBack);
        LeanTween.moveLocal(FakeFloor, fakeFloorOrigin, hiddenTime).setEase(LeanTweenType.easeOutBack);
    }
    #endregion

    #region Helper Methods
    private void OnEnlargeAnimEnd(int state)
    {
        ScreenLock.Instance.Deactivate();
        // Shake origins are refreshed after each zoom change so shaking happens around the new
        // positions.
        enlState = state;

        screenShaker.UpdateOrigins();
    }

    private void UpdateChipsZoom()
    {
        if (PlayerData.Instance.ZoomActive)
        {
            EnlargeChips();
        }
        else
        {
            DiminishChips();
        }
    }

    private Vector3 GetChipsScale()
    {
        if (!PlayerData.Instance.ZoomActive)
        {
            // A zero vector means step 0 and no shift, which makes EnlargeChips return without
            // change.
            return Vector3.zero;
        }

        List<ChipBehavior> chips = new List<ChipBehavior>(GameManager.Instance.GetChips.Values);
        // Chips in the tray do not count toward the field's extent.
        chips.RemoveAll((chip) => { return chip.InsideTray; });
        if (chips.Count == 0)
        {
            return Vector3.zero;
        }

        //block scale if hidden chip on top
        if (chips.Find((chip) => { return chip.Y == (minPossibleY + 1) && chip.LayerIndex > 20; }) != null)
        {
            return Vector3.zero;
        }

        int realMaxX = chips.Max((chip) => { return chip.X; });
        int offsetMaxX = maxPossibleX - realMaxX;

        int realMinX = chips.Min((chip) => { return chip.X; });
        int offsetMinX = realMinX - minPossibleX;

        int realMaxY = chips.Max((chip) => { return chip.Y; });
        int offsetMaxY = maxPossibleY - realMaxY;

        int realMinY = chips.Min((chip) => { return chip.Y; });
        int offsetMinY = realMinY - minPossibleY;

        // The shift is the difference of free space on the two sides. With window -1..12 and chips
        // in columns 2..7, offsetMaxX is 5, offsetMinX is 3 and moveX is 2. For y the subtraction
        // is reversed.
        float moveX = offsetMaxX - offsetMinX;
        float moveY = offsetMinY - offsetMaxY;

        //correction for offset height
        if (chips.FindAll((chip) => { return chip.X == realMaxX && chip.LayerIndex % 2 == 1; }).Count > 0)
        {
            // One column less shift when the rightmost column holds an odd-layer chip.
            moveX -= 1;
        }

        // Zoom room on each axis is the smaller free margin plus the absolute shift, and the
        // smaller axis decides. In the example, X gives 3 + 2 = 5. The result is clamped to 0..2,
        // with the x shift limited to ±3 and the y shift to ±1.
        int canZoomX = (int)Mathf.Min(offsetMaxX, offsetMinX) + (int)Mathf.Abs(moveX);
        int canZoomY = (int)Mathf.Min(offsetMaxY, offsetMinY) + (int)Mathf.Abs(moveY);
        int finalZoom = Mathf.Min(canZoomX, canZoomY);

        return new Vector3(Mathf.Clamp(moveX, -3, 3), Mathf.Clamp(moveY, -1, 1), Mathf.Clamp(finalZoom, 0, 2));
    }
    #endregion
}
