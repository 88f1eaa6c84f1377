/*
 * Chip holds the editable state of one board tile: its type, grid position and modifiers (link
 * side, content, chameleon, countdown, spikes, chains). It converts to and from a Hashtable keyed
 * like the level table columns. The can* checks keep modifiers mutually exclusive. Each Designer
 * variant tests only compatibility with the other modifiers, while the plain variant also requires
 * that modifier itself to be absent. ChipTypeComparer compares ChipBehaviors by chip type alone.
 */
using System.Collections;
using System.Collections.Generic;

public class Chip
{
    public enum LinkedSide
    {
        NONE, LEFT, RIGHT, TOP, BOTTOM
    };

    /// <summary>
    /// Upper limits for MovesCount and Chains; this class never applies them itself.
    /// </summary>
    public static int MOVES_COUNT_MAX = 9;
    public static int CHAINS_MAX = 3;

    /// <summary>
    /// A default chip is a DUMMY at (0,0) with no modifiers; MovesCount -1 marks no countdown,
    /// because 0 already means five moves.
    /// </summary>
    public Chip()
    {
        Type = ChipType.DUMMY;
        Position = new IntVector2(0, 0);
        Linked = LinkedSide.NONE;
        Content = ChipContentType.NONE;
        MovesCount = -1;
    }

    public Chip(ChipType type, IntVector2 position, LinkedSide linked = LinkedSide.NONE)
    {
        Type = type;
        Position = position;
        Linked = linked;
        Content = ChipContentType.NONE;
        MovesCount = -1;
    }

    public ChipType Type { get; set; }

    public IntVector2 Position { get; set; }

    public LinkedSide Linked { get; set; }

    public bool Limited { get; set; }

    public ChipContentType Content { get; set; }

    public bool Chameleon { get; set; }

    //moves count before removing. 0 - 5 moves, 1 - 1 move, 2 - 2 moves, etc
    public int MovesCount { get; set; }

    public bool Spiked { get; set; }

    public int Chains { get; set; }

    /// <summary>
    /// Every key except x and y is optional, and a missing key keeps the current value. Enum.Parse
    /// throws on an unknown name, and bool.Parse and int.Parse throw on malformed text.
    /// Convert.ToInt32 turns a missing x or y into 0.
    /// </summary>
    public void Deserialize(Hashtable root)
    {
        object val = root["type"];
        if (val != null)
        {
            Type = (ChipType)System.Enum.Parse(typeof(ChipType), val.ToString());
        }

        Position = new IntVector2(System.Convert.ToInt32(root["x"]), System.Convert.ToInt32(root["y"]));

        val = root["linked"];
        if (val != null)
        {
            Linked = (LinkedSide)System.Enum.Parse(typeof(LinkedSide), val.ToString());
        }

        val = root["limited"];
        if (val != null)
        {
            Limited = bool.Parse(val.ToString());
        }

        val = root["content"];
        if (val != null)
        {
            Content = (ChipContentType)System.Enum.Parse(typeof(ChipContentType), val.ToString());
        }


        val = root["chameleon"];
        if (val != null)
        {
            Chameleon = bool.Parse(val.ToString());
        }
        
        val = root["movesCount"];
        if (val != null)
        {
            MovesCount = int.Parse(val.ToString());
        }

        val = root["spiked"];
        if (val != null)
        {
            Spiked = bool.Parse(val.ToString());
        }

        val = root["chained"];
        if (val != null)
        {
            Chains = int.Parse(val.ToString());
        }
    }

    /// <summary>
    /// Writes every field. Enums and most bools become strings, while x, y, movesCount, spiked and
    /// chained stay as values; Deserialize reads both forms through ToString, so the result
    /// round-trips.
    /// </summary>
    public Hashtable Serialize()
    {
        var root = new Hashtable();
        root.Add("type", Type.ToString());
        root.Add("x", Position.x);
        root.Add("y", Position.y);
        root.Add("linked", Linked.ToString());
        root.Add("limited", Limited.ToString());
        root.Add("content", Content.ToString());
        root.Add("chameleon", Chameleon.ToString());
        root.Add("movesCount", MovesCount);
        root.Add("spiked", Spiked);
        root.Add("chained", Chains);
        return root;
    }

    /// <summary>
    /// Removes all modifiers but keeps Type, Position and Limited.
    /// </summary>
    public void Clean()
    {
        Linked = LinkedSide.NONE;
        Content = ChipContentType.NONE;
        MovesCount = -1;
        Chameleon = false;
        Spiked = false;
        Chains = 0;
    }

    public bool canHaveAttachment()
    {
        // The designer check plus no existing content; the designer form lets an editor replace
        // content that is already there.
        return canHaveAttachmentDesigner() && Content == ChipContentType.NONE;
    }

    public bool canHaveAttachmentDesigner()
    {
        return Type != ChipType.DUMMY && Type != ChipType.CHIP_GOLD  && Type != ChipType.CHIP_STONE && Linked == LinkedSide.NONE && !Spiked && Chains == 0 && !Chameleon && MovesCount == -1;
    }

    public bool canHaveLink()
    {
        return canHaveLinkDesigner() && Linked == LinkedSide.NONE;
    }
    
    /// <summary>
    /// Links are allowed on any type, gold and stone included, as long as no other modifier is
    /// present.
    /// </summary>
    public bool canHaveLinkDesigner()        
    {
        return Content == ChipContentType.NONE && !Spiked && Chains == 0 && !Chameleon && MovesCount == -1;
    }

    public bool canHaveSpikes()
    {
        return canHaveSpikesDesigner() && !Spiked;
    }


    public bool canHaveSpikesDesigner()
    {
        // Spikes exclude gold and stone and every other modifier; DUMMY is not excluded here.
        return Type != ChipType.CHIP_GOLD  && Type != ChipType.CHIP_STONE && Content == ChipContentType.NONE && Linked == LinkedSide.NONE && Chains == 0 && !Chameleon && MovesCount == -1;
    }

    public bool canHaveChains()
    {
        return canHaveChainsDesigner() && Chains == 0;
    }

    public bool canHaveChainsDesigner()
    {
        // Chains may combine with chameleon, and canBeChameleonDesigner allows the reverse, unlike
        // spikes or countdown.
        return Content == ChipContentType.NONE && Linked == LinkedSide.NONE && !Spiked && MovesCount == -1;
    }

    public bool canBeChameleon()
    {
        return canBeChameleonDesigner() && !Chameleon;
    }

    public bool canBeChameleonDesigner()
    {
        return Type != ChipType.CHIP_GOLD  && Type != ChipType.CHIP_STONE && Content == ChipContentType.NONE && Linked == LinkedSide.NONE && !Spiked && MovesCount == -1;
    }

    public bool canHaveMoveCount()
    {
        return canHaveMoveCountDesigner() && MovesCount == -1;
    }

    public bool canHaveMoveCountDesigner()
    {
        // Countdown excludes gold but, unlike spikes and chameleon, not stone.
        return Type != ChipType.CHIP_GOLD && Content == ChipContentType.NONE && Linked == LinkedSide.NONE && !Spiked && Chains == 0 && !Chameleon;
    }
}

/// <summary>
/// Treats ChipBehaviors as equal when their chips share a type, so Distinct or GroupBy collapses
/// same-type chips into one key.
/// </summary>
public class ChipTypeComparer : IEqualityComparer<ChipBehavior>
{
    public bool Equals(ChipBehavior x, ChipBehavior y)
    {
        if (object.ReferenceEquals(x, y)) return true;
        if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
            return false;
        return x.Chip.Type == y.Chip.Type;
    }

    public int GetHashCode(ChipBehavior chipBehavior)
    {
        if (object.ReferenceEquals(chipBehavior, null)) return 0;
        return chipBehavior.Chip.Type.GetHashCode();
    }
}
