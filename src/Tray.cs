/*
 * Keeps the tiles in a tray of up to seven slots, fewer by TrayBlockers, with each tile's slot
 * index held in Order. Adding picks a slot with GetAvailableSlot and pushes tiles at or right of
 * it one slot right. Every removal then compacts tiles leftwards into gaps, while stone tiles keep
 * their slot. Matching unchained tiles in consecutive slots are removed as a group, and each group
 * removal that GameManager reports takes one chain off every chained tile. A separate stack,
 * filled by AddChipToStack and popped by GetLastAdded, is emptied by group removals and by
 * RemoveChip.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class Tray
{
    /// <summary>
    /// Snapshot of a chip placed in the tray. MovedFrom stays -1 until a shift or compaction
    /// records the slot the tile left, and ChainsLeft starts at the chip's chain count.
    /// </summary>
    public class TrayItem
    {
        public TrayItem(int id, ChipType type, IntVector2 position, int layerIndex, int order, bool visible, int chains)
        {
            Id = id;
            Type = type;
            Position = position;
            LayerIndex = layerIndex;
            Order = order;
            Visible = visible;
            MovedFrom = -1;
            ChainsLeft = chains;
        }

        public int Id { get; set; }
        public ChipType Type { get; set; }
        public IntVector2 Position { get; set; }
        public int LayerIndex { get; set; }
        public int Order { get; set; }
        public bool Visible { get; set; }
        public int MovedFrom { get; set; }
        public int ChainsLeft { get; set; }
    }

    public const int MAX_CAPACITY = 7;

    public Tray()
    {
        // GameManager.Instance must exist when a tray is built; each group removal it announces
        // then runs UnchainItems.
        GameManager.Instance.OnRemoveGroup += UnchainItems;
    }

    private List<TrayItem> _tiles = new List<TrayItem>();
    public List<TrayItem> Tiles
    {
        get
        {
            return _tiles;
        }
    }

    public int TrayBlockers { get; set; }

    public int Count
    {
        get
        {
            return _tiles.Count;
        }
    }

    /// <summary>
    /// Only AddChipToStack fills this stack. RemoveChip, group removal and Clear empty it, but
    /// RemoveChipTray leaves it as it is.
    /// </summary>
    private Stack<TrayItem> _tilesStack = new Stack<TrayItem>();

    public void Clear()
    {
        _tiles.Clear();
        _tilesStack.Clear();
    }

    /// <summary>
    /// Opens slot index for an insert by moving every tile at or right of it one slot right, e.g.
    /// orders 0,1,2 with index 1 become 0,2,3.
    /// </summary>
    private void OffsetRightSlotsRelative(int index)
    {
        for (int i = 0; i < _tiles.Count; ++i)
        {
            if (_tiles[i].Order >= index)
            {
                _tiles[i].MovedFrom = _tiles[i].Order;
                _tiles[i].Order++;
            }
        }
    }

    /// <summary>
    /// Closes gaps after a removal or reorder. Tiles are sorted by Order first, so each one slides
    /// left into slots that earlier tiles have already vacated; orders 0,2,3 become 0,1,2. Stones
    /// are skipped, so they keep their slot and tiles to their right stop against them.
    /// </summary>
    private void OffsetLeftSlotsRelative()
    {
        _tiles.Sort(delegate (TrayItem i, TrayItem i2) { return i.Order.CompareTo(i2.Order); });
        for (int i = 0; i < _tiles.Count; ++i)
        {
            if (_tiles[i].Type == ChipType.CHIP_STONE)
            {
                continue;
            }

            _tiles[i].MovedFrom = _tiles[i].Order;
            while (_tiles[i].Order > 0 && !_tiles.Exists(item => item.Order == _tiles[i].Order - 1))
            {
                _tiles[i].Order--;
            }            
        }
    }

    public IList<TrayItem> ChipsByType(ChipType chipType, bool onlyVisible = false)
    {
        return _tiles.Where(ti => ti.Type == chipType && (onlyVisible ? ti.Visible : true)).ToList();
    }

    /// <summary>
    /// The shift must run before the new tile joins the list, or the new tile would be pushed out
    /// of its own slot.
    /// </summary>
    private TrayItem Add(int id, Chip chip, int layerIndex, int slot, bool visible = false)
    {
        OffsetRightSlotsRelative(slot);
        TrayItem tr = new TrayItem(id, chip.Type, chip.Position, layerIndex, slot, visible, chip.Chains);
        _tiles.Add(tr);
        return tr;
    }

    public TrayItem AddChip(int id, Chip chip, int layerIndex, bool visible = false)
    {
        int slot = GetAvailableSlot(chip);

        if (slot < 0)
        {
            return null;
        }

        return Add(id, chip, layerIndex, slot, visible);
    }

    public void AddChipToStack(TrayItem trayItem)
    {
        _tilesStack.Push(trayItem);
    }

    /// <summary>
    /// True when the highest used slot leaves at least two free slots on the right, e.g. with no
    /// blockers a top order of 4 leaves slots 5 and 6 free.
    /// </summary>
    public bool CanAddCouple(ChipType chipType)
    {
        return Count == 0 || _tiles.Max(it => it.Order) < 5 - TrayBlockers;
    }

    /// <summary>
    /// Same check for one free slot; on a full tray, onlyVisible lets any hidden tile count as
    /// room.
    /// </summary>
    public bool CanAddChip(bool onlyVisible = false)
    {
        if (Count == 0 || _tiles.Max(it => it.Order) < 6 - TrayBlockers)
            return true;
        if (onlyVisible)
        {
            return _tiles.Any(t => !t.Visible);
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when the count equals the unblocked capacity, otherwise the slot a new chip
    /// should take. The scan runs from the rightmost tile: a matching type places an unchained chip
    /// just right of it, a non-stone chip stops at a stone, and with no match the chip goes after
    /// the last tile. Example: orders 0:A, 1:B, 2:A and a new unchained A give 3.
    /// </summary>
    public int GetAvailableSlot(Chip chip)
    {
        if (Count == MAX_CAPACITY - TrayBlockers)
        {
            return -1;
        }

        if (Count == 0)
        {
            return 0;
        }

        var _orderedTiles = GetOrdered();
        int maxOrder = _orderedTiles.Max(t => t.Order) + 1;
        bool hasChainChip = false;
        for (int i = _orderedTiles.Count - 1; i >= 0; --i)
        {
            if (chip.Type != ChipType.CHIP_STONE && _orderedTiles[i].Type == ChipType.CHIP_STONE)
            {
                break;
            }
            if (_orderedTiles[i].Type == chip.Type)
            {
                if (chip.Chains <= 0)
                {
                    maxOrder = _orderedTiles[i].Order + 1;
                    break;
                }
                // A chained chip goes left of matching tiles with fewer chains left, and the scan
                // continues; e.g. A with 0 chains left at slot 0 and A with 2 left at slot 1, plus
                // a chip with 3 chains, give slot 0. A match with as many chains left or more
                // stops the scan just right of it.
                if (_orderedTiles[i].ChainsLeft < chip.Chains)
                {
                    hasChainChip = true;
                    maxOrder = _orderedTiles[i].Order;
                }
                else
                {
                    maxOrder = _orderedTiles[i].Order + 1;
                    break;
                }
            }
            else if (hasChainChip)
            {
                break;
            }
        }

        return maxOrder;
    }

    /// <summary>
    /// Returns true for any non-null item, even one that is not in the tray, after clearing the
    /// stack and compacting.
    /// </summary>
    public bool RemoveChip(TrayItem item)
    {
        if (item != null)
        {
            _tiles.Remove(item);
            _tilesStack.Clear();
            OffsetLeftSlotsRelative();
            return true;
        }
        return false;
    }

    public void RemoveChipTray(TrayItem item)
    {
        if (item != null)
        {
            _tiles.Remove(item);
            OffsetLeftSlotsRelative();
        }
    }

    public TrayItem GetLastAdded()
    {
        if (_tilesStack.Count == 0)
            return null;

        return _tilesStack.Pop();
    }

    /// <summary>
    /// Returns the slots the group held, read before removal and compaction shift them, or null
    /// when there is no group.
    /// </summary>
    public IList<int> TryRemoveGroup(ChipType chipType, bool includeInvisible = false)
    {
        List<TrayItem> chipsToRemove = ContainsGroup(chipType, includeInvisible);
        if (chipsToRemove == null)
            return null;

        List<int> chipOrders = new List<int>();
        foreach (var chp in chipsToRemove)
        {
            chipOrders.Add(chp.Order);
        }

        RemoveGroupFromTray(chipsToRemove);

        return chipOrders;
    }

    public void SetVisibleById(int id, bool visible)
    {
        TrayItem tr = _tiles.FirstOrDefault(t => t.Id == id);
        if (tr != null)
        {
            tr.Visible = visible;
        }
    }

    public IList<TrayItem> GetOrdered()
    {
        return Tiles.OrderBy(t => t.Order).ToList();
    }

    public void ChangeOrder(int oldOrder, int newOrder)
    {
        if (oldOrder < 0 || newOrder < 0)
        {
            return;
        }

        var ordered = GetOrdered();
        if (oldOrder >= ordered.Count || newOrder >= ordered.Count)
        {
            return;
        }

        // oldOrder and newOrder are positions in slot order, and they are checked against the tile
        // count rather than the largest Order.
        TrayItem tr = ordered[oldOrder];
        // The tiles from the new slot up to the moved one step right, so no two share a slot.
        foreach (var item in ordered.Where(t => t.Order >= newOrder && t.Order < tr.Order))
            item.Order++;
        tr.Order = newOrder;
        tr.MovedFrom = oldOrder;
        OffsetLeftSlotsRelative();
    }

    private void RemoveGroupFromTray(List<TrayItem> chipsToRemove)
    {
        for (int i = 0; i < chipsToRemove.Count; ++i)
        {
            _tiles.Remove(chipsToRemove[i]);
        }
        // GameManager is notified after the tiles leave the list but before the remaining tiles
        // are compacted.
        GameManager.Instance.OnRemoveGroupFromTray();
        OffsetLeftSlotsRelative();

        _tilesStack.Clear();
    }

    /// <summary>
    /// A group is the three rightmost visible (or, with includeInvisible, any), unchained tiles of
    /// the type, and they must sit in consecutive slots. Other matching tiles further left do not
    /// count.
    /// </summary>
    private List<TrayItem> ContainsGroup(ChipType chipType, bool includeInvisible = false)
    {
        List<TrayItem> chipsToRemove = _tiles.FindAll(item => (item.Visible || includeInvisible) && item.Type == chipType && !(item.ChainsLeft > 0));
        if (chipsToRemove.Count < LevelGenerator.CHIPS_PER_GROUP)
            return null;

        chipsToRemove = chipsToRemove.OrderByDescending(item => item.Order).Take(LevelGenerator.CHIPS_PER_GROUP).ToList();
        if (chipsToRemove[0].Order == chipsToRemove[1].Order + 1 && chipsToRemove[1].Order == chipsToRemove[2].Order + 1)
        {
            return chipsToRemove;
        }
        return null;
    }

    /// <summary>
    /// Runs on each group removal. Every chained tile loses one chain, and a tile that reaches zero
    /// is handed to RemoveChipsFromTray 0.5 s later, with the Order it has at that moment.
    /// </summary>
    private void UnchainItems()
    {
        _tiles.ForEach(t =>
        {
            if (t.ChainsLeft > 0)
            {
                --t.ChainsLeft;
                if (t.ChainsLeft == 0)
                {
                    LeanTween.delayedCall(0.5f, () =>
                    {
                        GameManager.Instance.RemoveChipsFromTray(t.Type, t, t.Order);
                    });
                }
            }
        });
    }

    /// <summary>
    /// Takes one chain off the tile with this id and locks the screen; after 0.8 s it unlocks the
    /// screen and passes the tile's type, item and current order to RemoveChipsFromTray.
    /// </summary>
    public void UnchainItem(int id)
    {
        TrayItem tile = _tiles.Find(t => t.Id == id);
        if (tile != null)
        {
            ScreenLock.Instance.Activate(false);
            --tile.ChainsLeft;
            LeanTween.delayedCall(0.8f, () =>
            {
                ScreenLock.Instance.Deactivate();
                GameManager.Instance.RemoveChipsFromTray(tile.Type, tile, tile.Order);
            });
            
        }
    }
}
