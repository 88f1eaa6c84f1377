/*
 * Holds the chips of one layer, found by grid position, plus a list of links that pair chips by
 * their list index. Lookup, removal and retyping all search the list linearly by position. Adding
 * at an occupied position reuses the chip already there, so a position holds at most one chip when
 * chips go through AddChip. Serialize and Deserialize turn chips and links into Hashtables with
 * "Chips" and "Links" arrays and back, each link stored as "f" and "s" indices.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class Layer
{
    #region Fields

    private IList<Chip> _chips = new List<Chip>();
    /// <summary>
    /// Each entry pairs two indices into _chips, and AddLink keeps any index in at most one link.
    /// </summary>
    private List<IntVector2> _links = new List<IntVector2>();

    #endregion

    #region Properties
    public IList<Chip> Chips
    {
        get { return _chips; }
    }

    public IList<IntVector2> Links
    {
        get { return _links; }
    }

    #endregion

    #region Public Functions

    public int ChipsCount( ChipType chipType )
    {
        return Chips.Where( c => c.Type == chipType ).Count();
    }

    /// <summary>
    /// An existing chip at the position keeps its type and only has its link side replaced;
    /// otherwise a new chip is appended.
    /// </summary>
    public Chip AddChip( IntVector2 position, ChipType type, Chip.LinkedSide linked )
    {
        Chip chip = null;

        if ( !ContainsChip( position ) )
        {
            chip = new Chip( type, position, linked );
            _chips.Add( chip );
        }
        else
        {
            chip = GetChip( position );
            chip.Linked = linked;
        }

        return chip;

    }

    public Chip AddChip( IntVector2 position, ChipType type )
    {
        return AddChip( position.x, position.y, type );
    }

    /// <summary>
    /// Unlike the linked overload, an existing chip is returned unchanged, and a newly created chip
    /// starts with LinkedSide.NONE.
    /// </summary>
    public Chip AddChip( int x, int y, ChipType type )
    {
        Chip chip = null;

        if ( !ContainsChip( x, y ) )
        {
            chip = new Chip( type, new IntVector2( x, y ), Chip.LinkedSide.NONE );
            _chips.Add( chip );
        }
        else
        {
            chip = GetChip( x, y );
        }

        return chip;
    }

    public bool RemoveChip( IntVector2 position )
    {
        return RemoveChip( position.x, position.y );
    }

    public bool RemoveChip( int x, int y )
    {
        if ( ContainsChip( x, y ) )
        {
            // Finds the index of the first chip at the position so that exact list entry is
            // removed.
            int index = _chips.IndexOf( _chips.First( it => it.Position.x == x && it.Position.y == y ) );
            _chips.RemoveAt( index );
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removal goes by the chip's position, so whatever chip sits at that spot is removed.
    /// </summary>
    public bool RemoveChip( Chip chip )
    {
        if ( ContainsChip( chip ) )
        {
            RemoveChip( chip.Position );
            return true;
        } 

        return false;
    }

    public bool ContainsChip( IntVector2 position )
    {
        return ContainsChip( position.x, position.y );
    }

    public bool ContainsChip( int x, int y )
    {
        return _chips.Any( it => it.Position.x == x && it.Position.y == y );
    }

    public bool ContainsChip( Chip chip )
    {
        return ContainsChip( chip.Position );
    }

    public Chip GetChip( IntVector2 position )
    {
        return GetChip( position.x, position.y );
    }

    public Chip GetChip( int x, int y )
    {
        return _chips.FirstOrDefault( it => it.Position.x == x && it.Position.y == y );
    }

    /// <summary>
    /// Gives the chip's list index, the form that AddLink and the other link methods take.
    /// </summary>
    public int GetChipPos( IntVector2 position )
    {
        return _chips.IndexOf( GetChip( position ) );
    }

    public Chip GetChip( ChipType type )
    {
        return _chips.FirstOrDefault( it => it.Type == type );
    }
    
    public IList<Chip> GetChips( ChipType type )
    {
        return _chips.Where( it => it.Type == type ).ToList();
    }
    
    public void ChangeChipType( IntVector2 position, ChipType type )
    {
        ChangeChipType( position.x, position.y, type );
    }

    /// <summary>
    /// Only the first chip at the position is retyped; with no chip there the layer stays
    /// unchanged.
    /// </summary>
    public void ChangeChipType( int x, int y, ChipType type )
    {
        foreach ( Chip it in _chips )
        {
            if ( it.Position.x == x && it.Position.y == y )
            {
                it.Type = type;
                break;
            }
        }
    }

    /// <summary>
    /// Both indices must lie in 0..Count-1 and neither may already be in a link, otherwise the call
    /// does nothing. Example: with 3 chips and link (0,1), AddLink(1,2) is ignored because index 1
    /// is taken.
    /// </summary>
    public void AddLink( int firstIndex, int secondIndex )
    {
        if ( firstIndex >= 0 && firstIndex < _chips.Count && secondIndex >= 0 && secondIndex < _chips.Count )
        {
            if ( !ContainsLink( firstIndex ) && !ContainsLink( secondIndex ) )
            {
                _links.Add( new IntVector2( firstIndex, secondIndex ) );
            }
        }
    }

    public void RemoveLink( int index )
    {
        // The break right after Remove ends the loop before the enumerator moves on over the
        // changed list, so only the first link holding the index is removed.
        foreach ( IntVector2 it in _links )
        {
            if ( it.x == index || it.y == index )
            {
                _links.Remove( it );
                break;
            }
        }
    }

    public bool ContainsLink( int index )
    {

        return _links.Any( it => it.x == index || it.y == index );
    }

    /// <summary>
    /// Returns the first link that holds the index in either slot, or the default IntVector2 when
    /// none does.
    /// </summary>
    public IntVector2 GetLink( int index )
    {
        return _links.FirstOrDefault( it => it.x == index || it.y == index );
    }

    /// <summary>
    /// Each list is replaced only when its key holds an ArrayList; a missing key keeps the current
    /// chips or links.
    /// </summary>
    public void Deserialize( Hashtable root )
    {
        ArrayList chips = root[ "Chips" ] as ArrayList;

        if ( chips != null )
        {
            _chips.Clear();

            foreach ( Hashtable h in chips )
            {
                Chip chip = new Chip();
                chip.Deserialize( h );
                _chips.Add( chip );
            }
        }

        ArrayList links = root[ "Links" ] as ArrayList;

        if ( links != null )
        {
            _links.Clear();

            foreach ( Hashtable h in links )
            {
                IntVector2 link = new IntVector2( Convert.ToInt32( h[ "f" ] ), Convert.ToInt32( h[ "s" ] ) );
                _links.Add( link );
            }
        }
    }

    public Hashtable Serialize()
    {
        Hashtable hash = new Hashtable();

        ArrayList chips = new ArrayList();

        foreach ( Chip c in _chips )
        {
            Hashtable ht = c.Serialize();
            chips.Add( ht );
        }
        hash.Add( "Chips", chips );

        ArrayList links = new ArrayList();

        foreach ( IntVector2 it in _links )
        {
            Hashtable link = new Hashtable();
            link.Add( "f", it.x );
            link.Add( "s", it.y );
            links.Add( link );
        }

        hash.Add( "Links", links );

        return hash;
    }
    #endregion
}
