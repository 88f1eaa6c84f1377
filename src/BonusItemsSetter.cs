/*
 * Fills a fixed list of panel tiles with the positive entries of a bonus pack, in a fixed order
 * from coins down to bonus time crystals, giving each tile a sprite and either a number or a
 * formatted time. The field setPanelCount is the shared cursor: SetBonusInfo resets it, each
 * SetBonusItem call writes to the tile at the cursor and moves it forward, and the check after
 * each call stops once every tile is used. Tiles past the cursor are left as they were. SetKey,
 * SetVideo and SetTextOnly write only to the first tile and ignore the cursor, while HideAllTiles
 * deactivates every tile.
 */
using System.Collections.Generic;
using UnityEngine;
using Bravinor;
using SmartLocalization;

public class BonusItemsSetter : MonoBehaviour
{
    // Loaded textures and sprites
    [SerializeField]
    Sprite TotemImage;
    [SerializeField]
    Sprite MagnetImage;
    [SerializeField]
    Sprite ReverseImage;
    [SerializeField]
    Sprite HammerImage;
    [SerializeField]
    Sprite ShuffleImage;
    [SerializeField]
    Sprite CoinsImage;
    [SerializeField]
    Sprite LivesImage;
    [SerializeField]
    Sprite UnlimitedLivesImage;
    [SerializeField]
    Sprite ContinueCrystalImage;
    [SerializeField]
    Sprite BonusTimeCrystalImage;
    [SerializeField]
    Sprite VideoImage;
    [SerializeField]
    Sprite KeyImage;

    /// <summary>
    /// Index of the next tile to fill, which is also the number of tiles filled so far in the
    /// current SetBonusInfo pass.
    /// </summary>
    int setPanelCount;

    [SerializeField]
    List<PieceInfoPanelItem> tiles = new List<PieceInfoPanelItem>();

    // Accessor
    public List<PieceInfoPanelItem> Tiles
    {
        get { return tiles; }
    }

    /// <summary>
    /// Sets the bonus info.
    /// </summary>
    /// <param name="bonusPack">Bonus pack.</param>
    public void SetBonusInfo(ServerConfig.BonusPackDO bonusPack)
    {
        // Reset before the null check, so a null pack still leaves the cursor at zero.
        setPanelCount = 0;

        if (bonusPack == null)
        {
            return;
        }
        
        SetBonusItem(bonusPack.Coins, CoinsImage);
        // Stops once every tile holds an item; without it the next SetBonusItem would index past
        // the end of the list. Example: with 3 tiles and positive coins, lives and spins, the
        // cursor reaches 3 after spins and magnets onward are not shown.
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Lives, LivesImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Spins, TotemImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Magnets, MagnetImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Reverses, ReverseImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Hammers, HammerImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.Shuffles, ShuffleImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.ContinueCrystals, ContinueCrystalImage);
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        // Unlimited lives and bonus time pass text built from the amount, so their tiles show a
        // formatted time instead of the raw number; the last item needs no bound check because
        // nothing follows it.
        SetBonusItem(bonusPack.UnlimitedLives, UnlimitedLivesImage, TimeFormatter.GetShortFormattedTime(bonusPack.UnlimitedLives));
        if (setPanelCount >= tiles.Count)
        { 
            return; 
        }
        SetBonusItem(bonusPack.BonusTimeCrystall, BonusTimeCrystalImage, TimeFormatter.GetShortFormattedTime(bonusPack.BonusTimeCrystall));
    }

    /// <summary>
    /// A zero or negative amount returns without using a tile, so later items move up to fill the
    /// gap.
    /// </summary>
    private void SetBonusItem(int amount, Sprite imageSprite, string amountText = "")
    {
        if (amount <= 0)
        { 
            return; 
        }
        // The default empty text selects the numeric form of SetAppearance; any other text is
        // shown in place of the number.
        if (amountText == string.Empty)
        {
            tiles[setPanelCount].SetAppearance(string.Empty, imageSprite, amount);
        }
        else
        {
            tiles[setPanelCount].SetAppearance(string.Empty, imageSprite, amountText);
        }
        setPanelCount++;
    }

    public void SetKey()
    {
        // SetKey, SetVideo and SetTextOnly all write to tiles[0] with an amount of 0, so the list
        // must hold at least one tile.
        tiles[0].SetAppearance(string.Empty, KeyImage, 0);
    }

    public void SetVideo(string textToSet)
    {
        tiles[0].SetAppearance(textToSet, VideoImage, 0);
    }

    public void SetTextOnly(string text)
    {
        tiles[0].SetAppearance(text, null, 0);
    }

    public void HideAllTiles()
    {
        // Deactivates every tile's GameObject, including ones SetBonusInfo did not fill.
        foreach (PieceInfoPanelItem tile in tiles)
        {
            tile.gameObject.SetActive(false);
        }
    }
}
