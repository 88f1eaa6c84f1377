/*
 * Models one level as an ordered stack of layers plus integer parameters, loaded from a JSON text
 * resource and saved back as a JSON file. Layer index is the stacking order: a higher index lies
 * above, and layers of different parity are offset by half a tile. A chip counts as available only
 * when no chip covers it on any higher layer, and, if it has a linked neighbour, when none covers
 * that neighbour either. Queries return chips paired with their layer index, with -1 when nothing
 * is found. Most layer edits set Modified, which Load and Save clear.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;


public class Level
{
    #region Internal Constants

    /// <summary>
    /// Save writes Id with a .txt extension, while Load passes Id without one to Resources.Load,
    /// which takes resource paths without extensions.
    /// </summary>
    private const string LEVEL_FILENAME             = "{0}.txt";
    private const string RESOURCES_LEVEL_FILENAME   = "{0}";
    #endregion

    #region Fields

    private IList<Layer> _layers;
    
    #endregion

    #region Properties

    public LevelParams Params
    {
        get;
        private set;
    }

    public string Id
    {
        get;
        private set;
    }

    public IList<Layer> Layers
    {
        get { return _layers; }
    }

    /// <summary>
    /// Set by the episode constructor and by most edits, cleared after a load that finds content
    /// and after Save.
    /// </summary>
    public bool Modified
    {
        get;
        set;
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Builds an empty level whose id comes from the numbers; for example, episode 2, level 5 gives
    /// "epi2_lev5". The level starts marked as modified.
    /// </summary>
    public Level( int episode, int levelNum )
    {
        Params      = new LevelParams();
        _layers     = new List<Layer>();

        Id          = string.Format( "epi{0}_lev{1}", episode, levelNum );
        Modified    = true;
    }

    /// <summary>
    /// Id must be set before Load, which builds the resource path from it; a missing resource
    /// leaves the level empty with default parameters.
    /// </summary>
    public Level( string id )
    {
        Params      = new LevelParams();
        _layers     = new List<Layer>();

        Id          = id;
        Load();
    }
    #endregion

    #region Public Functions

    public int Count()
    {
        return _layers.Count;
    }

    public int ChipsCount()
    {
        return _layers.Sum( l => l.Chips.Count );
    }

    public int ChipsCount( ChipType chipType )
    {
        return _layers.Sum( l => l.ChipsCount( chipType ) );
    }

    public List<Chip> ChipsWithContent( ChipContentType type )
    {
        List<Chip> result = new List<Chip>();

        foreach ( Layer l in _layers )
        {
            result.AddRange( l.Chips.Where( c => c.Content == type ) );
        }

        return result;
    }

    /// <summary>
    /// An index at or past the count returns null instead of an element.
    /// </summary>
    public Layer GetLayer( int index )
    {
        if ( index < _layers.Count )
        {
            return _layers.ElementAt( index );
        }

        return null;
    }

    public void AddLayer()
    {
        _layers.Add( new Layer() );
        Modified = true;
    }

    /// <summary>
    /// The index may equal the count, which appends the new layer on top.
    /// </summary>
    public void InsertLayer( int index )
    {
        if ( index <= _layers.Count )
        {
            _layers.Insert( index, new Layer() );
            Modified = true;
        }
    }

    public void RemoveLayer( int index )
    {
        if ( index < _layers.Count )
        {
            _layers.RemoveAt( index );
            Modified = true;
        }
    }

    public bool RemoveChip( Chip chip, int layerIndex )
    {
        if ( layerIndex < 0 || layerIndex >= _layers.Count )
        {
            return false;
        }

        bool result = _layers[ layerIndex ].RemoveChip( chip );
        
        if ( result )
        {
            Modified = true;
        }

        return result;
    }

    public bool RemoveChip( IntVector2 position, int layerIndex )
    {
        if ( layerIndex < 0 || layerIndex >= _layers.Count )
        {
            return false;
        }

        bool result = _layers[ layerIndex ].RemoveChip( position );
        
        if ( result )
        {
            Modified = true;
        }

        return result;
    }

    /// <summary>
    /// Copies the chip's position, type and link side into the layer through Layer.AddChip, so the
    /// passed object itself is not stored; the index must name an existing layer.
    /// </summary>
    public void AddChip( Chip chip, int layerIndex )
    {
        Layer l = GetLayer( layerIndex );
        l.AddChip( chip.Position, chip.Type, chip.Linked );
    }

    /// <summary>
    /// Swaps the layer with the one above it, and the top layer cannot move. Example: with 3
    /// layers, MoveUpLayer(1) swaps layers 1 and 2, and MoveUpLayer(2) returns false.
    /// </summary>
    public bool MoveUpLayer( int index )
    {
        if ( index < _layers.Count - 1 )
        {
            Layer l     = _layers[ index ];
            _layers[ index ] = _layers[ index + 1 ];
            _layers[ index + 1 ] = l;

            Modified = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Swaps with the layer below; index 0 and indices past the end return false.
    /// </summary>
    public bool MoveDownLayer( int index )
    {
        if ( index < _layers.Count && index > 0 )
        {
            Layer l     = _layers[ index ];
            _layers[ index ] = _layers[ index - 1 ];
            _layers[ index - 1 ] = l;

            Modified = true;
            return true;
        }

        return false;
    }

    public void ChangeChipType( int layerIndex, IntVector2 position, ChipType type )
    {
        ChangeChipType( layerIndex, position.x, position.y, type );
    }

    public void ChangeChipType( int layerIndex, int x, int y, ChipType type )
    {
        // Modified is set whenever the layer exists, even if no chip sits at the position.
        if ( layerIndex < _layers.Count )
        {
            _layers.ElementAt( layerIndex ).ChangeChipType( x, y, type );
            Modified = true;
        }
    }

    /// <summary>
    /// For every higher layer, returns the chips that could overlap this one, including nulls for
    /// empty tiles, so callers test the result with All(c =&gt; c == null).
    /// </summary>
    public List<Chip> GetChipsOver( Chip chip, int layerIndex )
    {
        List<Chip> chips = new List<Chip>();

        if ( layerIndex == _layers.Count - 1 )
        {
            //если чип расположен на последнем слое то чипов, которые его перекрывают, нет
            return chips;
        }

        //проверяем все слои начиная с того. который выше слоя на котором задан чип
        for ( int i = layerIndex + 1; i <= _layers.Count - 1; i++ )
        {
            Layer l = _layers[ i ];

            //если индекс целевого слоя четный и следующий слой нечетный, то следующий слой смещен относительно первого
            if ( layerIndex % 2 == 0 && i % 2 != 0 )
            {
                // This follows from the pixel offsets in GameMapHelper: an even-layer tile x spans
                // 32+64x to 96+64x and an odd-layer tile x spans 64+64x to 128+64x, so even tile x
                // meets odd tiles x-1 and x on each axis.
                chips.Add( l.GetChip( chip.Position.x - 1, chip.Position.y - 1 ) );
                chips.Add( l.GetChip( chip.Position.x, chip.Position.y - 1 ) );
                chips.Add( l.GetChip( chip.Position.x - 1, chip.Position.y ) );
                chips.Add( l.GetChip( chip.Position.x, chip.Position.y ) );

            }
            //если индекс целевого слоя нечетный и следующий слой четный, то следующий слой смещен относительно первого
            else if ( layerIndex % 2 != 0 && i % 2 == 0 )
            {
                // An odd-layer tile x meets even tiles x and x+1, hence the +1 offsets.
                chips.Add( l.GetChip( chip.Position.x, chip.Position.y ) );
                chips.Add( l.GetChip( chip.Position.x + 1, chip.Position.y ) );
                chips.Add( l.GetChip( chip.Position.x, chip.Position.y + 1 ) );
                chips.Add( l.GetChip( chip.Position.x + 1, chip.Position.y + 1 ) );
            }
            else
            {
                // Layers of the same parity line up exactly, so only the same position can cover
                // the chip.
                chips.Add( l.GetChip( chip.Position.x, chip.Position.y ) );
            }
        }

        return chips;
    }

    public bool IsChipAvailable( Chip chip, int layerIndex )
    {
        List<Chip> chipsOver = GetChipsOver( chip, layerIndex ); 
        // The linked chip is looked up on the same layer, so both halves of a pair must be
        // uncovered for either one to be available.
        Chip linkedChip = GetLinkedChip( chip, layerIndex );

        if ( linkedChip != null )
        {
            //если у чипа есть выделенный линкованный чип, то проверяем чипы над обоими
            List<Chip> linkedChipsOver = GetChipsOver( linkedChip, layerIndex );

            return chipsOver.All( c => c == null ) && linkedChipsOver.All( c => c == null );
        }
        else
        {
            //если чип не линкованный, то просто проверяем не перекрыт ли он другими чипами
            return chipsOver.All( c => c == null );
        }
    }

    /// <summary>
    /// Converts the pointer position separately for each layer, since even and odd layers map
    /// pixels to different tiles. Returns the first available chip found from layer 0 upward, or
    /// (null, -1).
    /// </summary>
    public KeyValuePair<Chip, int> GetChipUnder( Vector3 position )
    {
        for ( int i = 0; i < _layers.Count; i++ )
        {
            int x = 0, y = 0;
            GameMapHelper.GetTileCoordUnderCursor( ref x, ref y, position, i );
            Chip chip = _layers[ i ].GetChip( x, y );

            if ( chip != null && IsChipAvailable( chip, i ) )
            {
                return new KeyValuePair<Chip, int>( chip, i );
            }
        }
        return new KeyValuePair<Chip, int>( null, -1 );
    }

    /// <summary>
    /// Scans layers from 0 upward and returns the first uncovered chip of the type with its layer,
    /// or (null, -1).
    /// </summary>
    public KeyValuePair<Chip, int> GetFirstAvailableChipByType( ChipType type )
    {
        for ( int i = 0; i < _layers.Count; i++ )
        {
            Layer l = _layers[ i ];

            IList<Chip> chips = l.GetChips( type );

            foreach ( Chip c in chips )
            {
                if ( c != null && IsChipAvailable( c, i ) )
                {
                    return new KeyValuePair<Chip, int>( c, i );
                }
            }
        }      

        return new KeyValuePair<Chip, int>( null, -1 );
    }

    /// <summary>
    /// Collects every uncovered chip with its layer index; each check rebuilds the covering lists,
    /// so the cost grows with chips times layers.
    /// </summary>
    public IList<KeyValuePair<Chip, int>> GetAvailableChips()
    {
        List<KeyValuePair<Chip, int>> chips = new List<KeyValuePair<Chip, int>>();

        for ( int i = 0; i < Layers.Count; i++ )
        {
            Layer l = Layers[ i ];

            foreach ( Chip chip in l.Chips )
            {
                if ( IsChipAvailable( chip, i ) )
                {
                    chips.Add( new KeyValuePair<Chip, int>( chip, i ) );
                }
            }
        }

        return chips;
    }

    public IList<KeyValuePair<Chip, int>> GetAllChips()
    {
        List<KeyValuePair<Chip, int>> chips = new List<KeyValuePair<Chip, int>>();

        for ( int i = 0; i < Layers.Count; i++ )
        {
            Layer l = Layers[ i ];

            foreach ( Chip chip in l.Chips )
            {
                chips.Add( new KeyValuePair<Chip, int>( chip, i ) );

            }
        }

        return chips;
    }

    public IList<KeyValuePair<Chip, int>> GetAllChipsWithType( ChipType type )
    {
        List<KeyValuePair<Chip, int>> chips = new List<KeyValuePair<Chip, int>>();

        for ( int i = 0; i < Layers.Count; i++ )
        {
            Layer l = Layers[ i ];

            foreach ( Chip chip in l.Chips )
            {
                if ( chip.Type == type )
                {
                    chips.Add( new KeyValuePair<Chip, int>( chip, i ) );
                }

            }
        }

        return chips;
    }

    /// <summary>
    /// Filters only after computing availability for all chips, so the work is the same as for the
    /// unfiltered call.
    /// </summary>
    public IList<KeyValuePair<Chip, int>> GetAvailableChips( ChipType chipType )
    {
        IList<KeyValuePair<Chip, int>> chips = GetAvailableChips();

        return chips.Where( c => c.Key.Type == chipType ).ToList();
    }

    /// <summary>
    /// Walks layers from the top index down, adding chips of the type to lackingChips with their
    /// layer until it holds count entries. A linked partner joins lackingChips if it has the same
    /// type and there is room; otherwise it goes to linkedChips. Example: with count 2, a top-layer
    /// chip A of the type linked to B of the same type adds A, then B, and returns. Entries already
    /// in lackingChips count toward the limit.
    /// </summary>
    public void GetLackingChips( ChipType chipType, int count, Dictionary<Chip, int> lackingChips, Dictionary<Chip, int> linkedChips )
    {
        if ( count == 0 )
        {
            return;
        }

        for ( int i = Layers.Count - 1; i >= 0; i-- )
        {
            Layer l = Layers[ i ];

            foreach ( Chip chip in l.Chips )
            {
                if ( chip.Type == chipType )
                {
                    lackingChips.Add( chip, i );

                    Chip linked = GetLinkedChip( chip, i );

                    if ( linked != null )
                    {
                        if ( linked.Type == chipType && lackingChips.Count < count )
                        {
                            lackingChips.Add( linked, i );
                        }
                        else
                        {
                            linkedChips.Add( linked, i );
                        }
                    }

                    if ( lackingChips.Count >= count )
                    {
                        return;
                    }
                }

            }
        }
    }

    /// <summary>
    /// Reads the neighbour on the same layer one tile toward the chip's link side, where TOP is y-1
    /// and BOTTOM is y+1. Returns null when the side is NONE or no chip is there.
    /// </summary>
    public Chip GetLinkedChip( Chip chip, int layerIndex )
    {
        Chip linkedChip = null;

        if ( chip.Linked != Chip.LinkedSide.NONE )
        {
            switch ( chip.Linked )
            {
                case Chip.LinkedSide.LEFT:
                {
                    linkedChip = GetLayer( layerIndex ).GetChip( chip.Position.x - 1, chip.Position.y );
                }
                break;

                case Chip.LinkedSide.RIGHT:
                {
                    linkedChip = GetLayer( layerIndex ).GetChip( chip.Position.x + 1, chip.Position.y );
                }
                break;

                case Chip.LinkedSide.TOP:
                {
                    linkedChip = GetLayer( layerIndex ).GetChip( chip.Position.x, chip.Position.y - 1 );
                }
                break;

                case Chip.LinkedSide.BOTTOM:
                {
                    linkedChip = GetLayer( layerIndex ).GetChip( chip.Position.x, chip.Position.y + 1 );
                }
                break;
            }
        }

        return linkedChip;
    }

    public bool HasEmptyChips()
    {
        return Layers.Any( l => l.Chips.Any( c => c.Type == ChipType.DUMMY ) );
    }

    /// <summary>
    /// Reads the level text from Resources; a missing or empty resource returns early and leaves
    /// Params, layers and Modified as they were.
    /// </summary>
    public void Load()
    {
        string content = string.Empty;

        TextAsset file = Resources.Load( GetFilename( true ) ) as TextAsset;

        if ( file != null )
        {
            content = file.text;
        }

        if ( string.IsNullOrEmpty( content ) )
        {
            return;
        }

        if ( !string.IsNullOrEmpty( content ) )
        {
            // Each parameter defaults to 0 when its key is missing, and layers are replaced only
            // when "Layers" holds an array.
            Hashtable root = MiniJsonExtensions.hashtableFromJson( content );

            Params.Difficult    = ReadParam( root, "Difficult" );
            Params.TrayBlockers = ReadParam( root, "TrayBlockers" );
            Params.Coins        = ReadParam( root, "Coins" );
            Params.Clocks       = ReadParam( root, "Clocks" );
            Params.Bombs        = ReadParam( root, "Bombs" );
            Params.Links        = ReadParam( root, "Links" );
            Params.Chains       = ReadParam( root, "Chains" );
            Params.Spikes       = ReadParam( root, "Spikes" );
            Params.Chameleons   = ReadParam( root, "Chameleons" );
            Params.MoveCounters = ReadParam( root, "MoveCounters" );

            ArrayList layers = root[ "Layers" ] as ArrayList;

            if ( layers != null )
            {
                _layers.Clear();

                foreach ( Hashtable h in layers )
                {
                    Layer layer = new Layer();
                    layer.Deserialize( h );
                    _layers.Add( layer );
                }
            }
        }

        Modified = false;
    }

    /// <summary>
    /// Convert.ToInt32 handles whichever numeric type the JSON parser produced for the value.
    /// </summary>
    private int ReadParam( Hashtable root, string name )
    {
        return ( root[ name ] != null ) ? Convert.ToInt32( root[ name ] ) : 0;
    }

    /// <summary>
    /// Stores the given parameters as the level's own before writing. Then writes the same keys
    /// Load reads, with layers serialized in index order so the stacking survives a round trip.
    /// </summary>
    public void Save( LevelParams levelParams )
    {
        Hashtable hash = new Hashtable();

        Params = levelParams;

        hash.Add( "Difficult",          Params.Difficult );
        hash.Add( "TrayBlockers",       Params.TrayBlockers );
        hash.Add( "Coins",              Params.Coins );
        hash.Add( "Clocks",             Params.Clocks );
        hash.Add( "Bombs",              Params.Bombs );
        hash.Add( "Links",              Params.Links );
        hash.Add( "Chains",             Params.Chains );
        hash.Add( "Spikes",             Params.Spikes );
        hash.Add( "Chameleons",         Params.Chameleons );
        hash.Add( "MoveCounters",       Params.MoveCounters );

        ArrayList layers = new ArrayList();

        foreach ( Layer l in _layers )
        {
            Hashtable ht = l.Serialize();
            layers.Add( ht );
        }
       
        hash.Add( "Layers", layers );

        string jsonString = MiniJsonExtensions.toJson( hash );
        // File.WriteAllText creates or overwrites the file, and the target directory has to exist.
        File.WriteAllText( GetFilename( false ), jsonString );

        Modified = false;
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// The relative form is a Resources path built from the resource storage path and Id; the other
    /// is a file path under Application.dataPath with the .txt name.
    /// </summary>
    private string GetFilename( bool relative )
    {
        if ( relative )
        {
            return String.Format( "{0}{1}", LevelsStorage.GetResourceStoragePath(), string.Format( RESOURCES_LEVEL_FILENAME, Id ) );
        }

        return String.Format( "{0}{1}{2}", Application.dataPath, LevelsStorage.GetFileStoragePath(), string.Format( LEVEL_FILENAME, Id ) );
    }
    #endregion
}
