/*
 * Announces a newly opened map piece and offers to start its episode. Show selects the episode and
 * looks up the piece id in a fixed list to pick the matching background and mark sprites. It also
 * tints the dust particles with the pack's style colour. Closing hides the panel and then shows
 * the starter pack's last-chance offer. Continuing hides it, sets a flag that tells later code
 * whether to show the lives purchase or open the new episode, selects level 0 and moves the map
 * camera to the piece.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MapOpenedPanel : PopupBase {

    [SerializeField] private List<Sprite> BackgroundsImages;
    [SerializeField] private List<Sprite> MarksImages;
    [SerializeField] private Image InfoPanelImage;
    [SerializeField] private Image InfoMarkImage;
    [SerializeField] private ParticleSystem _dustParticle;
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _buttonText;
    public int _packNum;
    private MapPiece mapPiece;
    /// <summary>
    /// The position of each id in this list is its index into BackgroundsImages and MarksImages, so
    /// all three lists must keep the same order.
    /// </summary>
    private List<string> MapID;

    public MapOpenedPanel() : base() {
        BackgroundsImages = new List<Sprite>();
        MarksImages = new List<Sprite>();
        MapID = new List<string>();
        MapID.Add("Map24");
        MapID.Add("Map23");
        MapID.Add("Map4");
        MapID.Add("Map3");
        MapID.Add("Map10");
        MapID.Add("Map20");
        MapID.Add("Map15");
        MapID.Add("Map16");
        MapID.Add("Map5");
        MapID.Add("Map19");
        MapID.Add("Map13");
        MapID.Add("Map14");
    }

    public void Show(MapPiece piece, int packNum) {
        this._packNum = packNum;
        // The episode is set here and again in CheckForLivesAndContinue, so it is selected from
        // the moment the panel opens.
        GameStateManager.Instance.SelectedEpisode = _packNum;
        int mapNum = 0;
        // An unknown id leaves mapNum at MapID.Count, the last entry of both sprite lists: the art of
        // a piece outside the list.
        for (mapNum = 0; mapNum < MapID.Count; mapNum++)
            if (MapID[mapNum] == piece.id)
                break;
        this.mapPiece = piece;
        Appear(null, null, true);

        WindowManager.Instance.SetCurrentWindow(WindowName.MAP_OPENED_PANEL);

        InfoPanelImage.sprite = BackgroundsImages[mapNum];
        InfoMarkImage.sprite = MarksImages[mapNum];
        // The dust colour comes from the style chosen by pack number, not by map piece.
        _dustParticle.startColor = GameWindowStyle.Instance.ChooseStyle(packNum).dustColor;
        _titleText.text = LanguageManager.Instance.GetTextValue("mapopen_Title");
        _buttonText.text = LanguageManager.Instance.GetTextValue("mapopen_Button");
        AudioController.Instance.PlaySound(SoundType.ChainBreak);
    }

    public void OnEnable() {
        WindowManager.Instance.OnMapOpenedPanelClose.AddListener(this.OnCloseButtonClick);
    }
    public void OnDisable() {
        WindowManager.Instance.OnMapOpenedPanelClose.RemoveAllListeners();
    }

    public void OnCloseButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        Disappear(MapWindow.Instance.starterPackPopup.ShowLastChance);
    }

    public void OnContinueButtonClick() {
        AudioController.Instance.PlaySound(SoundType.ButtonClick);
        Disappear(CheckForLivesAndContinue);
    }

    private void CheckForLivesAndContinue() {
        // Zero or negative lives set liveBuyShow instead of openingNewEpisode; only one of the two
        // flags is set here.
        if(LivesController.Instance.LivesCount <= 0) {
            GameStateManager.Instance.liveBuyShow = true;
        }
        else {
            GameStateManager.Instance.openingNewEpisode = true;
        }

        GameStateManager.Instance.SelectedEpisode = _packNum;
        GameStateManager.Instance.SelectedLevel = 0;
        MapWindow.Instance.PlayCameraAnimation(mapPiece.CameraPoint, false);
    }


}
