/*
 * Deals random tile types onto a level's empty DUMMY slots in groups of three, then scatters
 * traits such as coins, bombs, links and chains. The constructor takes the level's difficulty and
 * lowers it after repeated failures. Generate resets the board when needed, derives the type and
 * group counts from the DUMMY total, assigns a group count to each type and hands the tiles out
 * layer by layer. Limited types are placed first as whole groups across a difficulty-dependent
 * span of layers, then shuffled unlimited tiles fill the remaining slots. All steps read the
 * adjusted difficulty held in _difficult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelGenerator {
    private bool DEBUG;

    /// <summary>
    /// Tiles per matching group. DUMMY counts, group totals and the coin, clock and bomb requests
    /// are all multiples of it.
    /// </summary>
    public const int CHIPS_PER_GROUP = 3;
    public const int MIN_CHIP_TYPES = 4;
    public const int MAX_CHIP_TYPES = 12;

    public const int MIN_DIFFICULT = 1;
    public const int MAX_DIFFICULT = 100;

    System.Random rnd = new System.Random();
    
    IList<ChipProperty> _chipPropertyList;

    /// <summary>
    /// Number of DUMMY slots found by Generate, or -1 when that count was not a multiple of three.
    /// </summary>
    int _chipsCount;

    int _chipTypeCount;

    int _groupsCount;

    Level _level;
    LevelParams _params;
    int _difficult;

    IList<QueueChipProperty> _queue;

    public LevelGenerator(Level level) {
        _level = level;
        _params = level.Params;

        _difficult = level.Params.Difficult; 

        CorrectDifficultAccordingTries(); 
    }

    /// <summary>
    /// force deals again even on a full board; disableRandom skips only the trait pass.
    /// </summary>
    public void Generate(bool force = false, bool disableRandom = false) {
        // Only DUMMY slots are counted, after a reset has emptied the tiles it deals again; the
        // generator fills these and leaves other tile types alone.
        bool deal = force || _level.HasEmptyChips();
        if (deal) ResetBoard();
        _chipsCount = _level.ChipsCount(ChipType.DUMMY);
        // A count not divisible by three cannot split into groups, so generation stops without
        // marking the level modified.
        if (_chipsCount % CHIPS_PER_GROUP != 0) {
            Debug.LogError("Количество фишек должно быть кратно трём!");
            _chipsCount = -1;
            return;
        }

        _chipTypeCount = GetChipTypeCountV2(_chipsCount);
        // A negative result means there are too few slots for the required number of types; the
        // error has already been logged.
        if (_chipTypeCount < 0) {
            return;
        }
        _groupsCount = _chipsCount / CHIPS_PER_GROUP;
        _chipPropertyList = GetChipPropertyListV4();
        if (DEBUG) {
            foreach (var item in _chipPropertyList) {
                Debug.Log(ChipSymbol(item.Type) + " Type = " + item.Type + " Group count = " + item.GroupCount);
            }
        }
        // When the board was already full and not forced, tile types stay as they are and only
        // traits are added.
        if (deal) {
            HandOutV5();
        }
        if (!disableRandom) {
            // Coins, clocks and bombs are requested per group, so Coins = 2 asks for 6 chips; the
            // other traits take their count as chips.
            AddChipTraits(ChipTraits.Coins, _params.Coins * CHIPS_PER_GROUP);
            AddChipTraits(ChipTraits.Clocks, _params.Clocks * CHIPS_PER_GROUP);
            AddChipTraits(ChipTraits.Bombs, _params.Bombs * CHIPS_PER_GROUP);
            AddChipTraits(ChipTraits.MoveCounters, _params.MoveCounters);
            AddChipTraits(ChipTraits.Spikes, _params.Spikes);
            AddChipTraits(ChipTraits.Chameleons, _params.Chameleons);
            AddChipTraits(ChipTraits.Links, _params.Links);
            AddChipTraits(ChipTraits.Chains, _params.Chains);
        } 
        _level.Modified = true;
    }

    class QueueChipProperty {
        public ChipType Type;
        public bool IsGathered;
        public bool IsLimited;
    }

    /// <summary>
    /// Assigns every DUMMY chip a type so that each type appears in whole groups of three. Limited
    /// groups are placed first across layers, and shuffled unlimited tiles fill the rest.
    /// </summary>
    void HandOutV5() {
        List<QueueChipProperty> limitedChipQueue = new List<QueueChipProperty>();
        List<QueueChipProperty> arbitraryChipQueue = new List<QueueChipProperty>();

        // Layer spread for a limited group: difficulty 50 gives 50 / 14 = 3, cut to 1 when the
        // level has only two layers.
        int maxStuckinessLayer = Math.Min(_difficult / 14, _level.Layers.Count - 1);

        foreach (var property in ToFlatPropList(_chipPropertyList)) {
            List<QueueChipProperty> queue = property.IsLimited ? limitedChipQueue : arbitraryChipQueue;
            for (int i = 0; i < CHIPS_PER_GROUP; i++) {
                queue.Add(new QueueChipProperty { Type = property.Type, IsGathered = true, IsLimited = property.IsLimited });
            }
        }

        // Limited tiles stay in order so that every run of three in the queue is one group, which
        // the switch below depends on.
        arbitraryChipQueue = Shuffle(arbitraryChipQueue);


        Dictionary<int, List<QueueChipProperty>> chipMap = new Dictionary<int, List<QueueChipProperty>>();
        for (int i = 0; i < _level.Layers.Count; i++) {
            chipMap[i] = new List<QueueChipProperty>();
        }

        int oneLayerChipsIndex = 0;
        for (int i = 0; i < limitedChipQueue.Count; i++) {
            // For tile i of a limited group, position 0 picks the start layer, position 1 a layer
            // inside the spread, and position 2 the layer maxStuckinessLayer indices past the
            // start.
            switch (i % CHIPS_PER_GROUP) {

                case 0:
                     // Unity's int Range excludes the upper bound, so the start layer leaves room
                     // for the third tile to land inside the layer list, on the top layer at most.
                     oneLayerChipsIndex = UnityEngine.Random.Range(0, _level.Layers.Count - maxStuckinessLayer);
                    AddChipToMap(chipMap, oneLayerChipsIndex, limitedChipQueue[i]);
                    break;
                case 1:
                    // With a spread of 0 the range is empty and yields the start, so the whole
                    // group shares one layer; otherwise the middle tile lands before the third.
                    int randomStuckinessIndex = UnityEngine.Random.Range(oneLayerChipsIndex, oneLayerChipsIndex + maxStuckinessLayer);
                    AddChipToMap(chipMap, randomStuckinessIndex, limitedChipQueue[i]);
                    break;
                case 2:
                    AddChipToMap(chipMap, oneLayerChipsIndex + maxStuckinessLayer, limitedChipQueue[i]);
                    break;
            }
        }

        // Unlimited tiles top each bucket up in layer order, which keeps bucket index and layer
        // index aligned.
        int queueIndex = 0;
        oneLayerChipsIndex = 0;
        foreach (var layer in _level.Layers) {
            // Adds tiles from the queue until the bucket matches the layer's DUMMY count. Group
            // totals equal to _groupsCount make the queue exactly as long as all DUMMY slots
            // together.
            while (layer.ChipsCount(ChipType.DUMMY) - chipMap[oneLayerChipsIndex].Count > 0) {
                chipMap[oneLayerChipsIndex].Add(arbitraryChipQueue[queueIndex++]);
            }

            // Shuffling mixes limited and unlimited tiles within the layer before they are written
            // to its DUMMY chips in chip order.
            chipMap[oneLayerChipsIndex] = Shuffle(chipMap[oneLayerChipsIndex]);

            int itemIndex = 0;
            foreach (var chip in layer.Chips) {
                if (chip.Type == ChipType.DUMMY) {
                    var prop = chipMap[oneLayerChipsIndex][itemIndex++];

                    chip.Type = prop.Type;
                    chip.Limited = prop.IsLimited;
                }
            }
            oneLayerChipsIndex += 1;
        }
    }

    /// <summary>
    /// Type count grows with difficulty as (int)(0.08 * d + 4), so d = 1 gives 4, d = 50 gives 8
    /// and d = 100 gives 12.
    /// </summary>
    public int GetChipTypeCountV2(int chipsCount) {
        // Capping the field here also caps it for GetChipPropertyListV4 and HandOutV5, which
        // Generate calls afterwards.
        if (_difficult > MAX_DIFFICULT) { // для обратнойсовместимости
            _difficult = MAX_DIFFICULT;
        }
        int chipTypeCount = (int)(0.08 * _difficult + MIN_CHIP_TYPES); // значение от 4 до 12

        // Each type needs at least one group. For example, 8 types with 21 slots return -24, the
        // negated slot count required.
        if (chipTypeCount * CHIPS_PER_GROUP > chipsCount) {
            Debug.LogError("Количество пустых фишек должно быть не менее " + chipTypeCount * CHIPS_PER_GROUP);
            return -chipTypeCount * CHIPS_PER_GROUP;
        }


        return chipTypeCount;
    }

    /// <summary>
    /// Stepped rule: 8 types below difficulty 10, then 9, 10 and 11, and 12 from 75 up; returns -1
    /// when there are too few slots.
    /// </summary>
    public int GetChipTypeCount(int chipsCount) {
        int chipTypeCount = MAX_CHIP_TYPES;

        if (_difficult < 10) {
            chipTypeCount -= 4;
        }  else if (_difficult < 25) {
            chipTypeCount -= 3;
        } else if (_difficult < 50) {
            chipTypeCount -= 2;
        } else if (_difficult < 75) {
            chipTypeCount -= 1;
        }

        if (chipTypeCount * CHIPS_PER_GROUP > chipsCount) {
            Debug.LogError("Количество фишек должно быть не менее " + chipTypeCount * CHIPS_PER_GROUP);
            return -1;
        }


        return chipTypeCount;
    }

    /// <summary>
    /// Turns every chip except stone, gold and time chips back into a DUMMY slot for the next deal.
    /// </summary>
    public void ResetBoard() {
        foreach (var layer in _level.Layers) {
            foreach (var chip in layer.Chips) {
                if (chip.Type != ChipType.CHIP_STONE && chip.Type != ChipType.CHIP_GOLD && chip.Type != ChipType.CHIP_TIME) {
                    chip.Type = ChipType.DUMMY;
                }
            }
        }
    }
    

    enum ChipTraits {
        Coins,
        Clocks,
        Bombs,
        MoveCounters,
        Spikes,
        Chameleons,
        Links,
        Chains,
    }

    /// <summary>
    /// Each of up to five passes draws distinct random positions and applies the trait where the
    /// chip accepts it.
    /// </summary>
    void AddChipTraits(ChipTraits trait, int count) {
        if (count == 0) {
            return;
        }
        // Positions run over every chip of every layer, not only dealt ones. The request is capped
        // at that total so distinct draws stay possible.
        int chipsCount = 0;
        foreach (var layer in _level.Layers) {
            chipsCount += layer.Chips.Count;
        }
        if (count > chipsCount) {
            count = chipsCount;
        }

        // A pass that succeeds on only some chips lowers count, so the next pass draws just the
        // remaining number; after five passes any shortfall stays unplaced.
        for (int i = 0; i < 5; i++) {
            int chipNum = -1;
            List<int> randomList = GenerateRandomNumbers(0, chipsCount, count);

        
            foreach (var layer in _level.Layers) {
                foreach (var chip in layer.Chips) {
                    chipNum++;
                    if (!randomList.Contains(chipNum)) {
                        continue;
                    }

                    bool success;
                    switch (trait) {
                        case ChipTraits.Coins:
                            success = AddChipCoin(chip);
                            break;
                        case ChipTraits.Clocks:
                            success = AddChipClock(chip);
                            break;
                        case ChipTraits.Bombs:
                            success = AddChipBomb(chip);
                            break;
                        case ChipTraits.MoveCounters:
                            success = AddChipMoveCounter(chip);
                            break;
                        case ChipTraits.Spikes:
                            success = AddChipSpike(chip);
                            break;
                        case ChipTraits.Chameleons:
                            success = AddChipChameleon(chip);
                            break;
                        case ChipTraits.Links:
                            success = AddChipLink(chip, layer);
                            break;
                        case ChipTraits.Chains:
                            success = AddChipChain(chip);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException("trait", trait, null);
                    }
                    if (success) {
                        count--;
                    }
                }
            }
        }
    }

    bool AddChipCoin(Chip chip) {
        if (chip.canHaveAttachment()) {
            chip.Content = ChipContentType.COIN;
            return true;
        }
        return false;
    }

    bool AddChipClock(Chip chip) {
        if (chip.canHaveAttachment()) {
            chip.Content = ChipContentType.CLOCK;
            return true;
        }
        return false;
    }

    bool AddChipBomb(Chip chip) {
        if (chip.canHaveAttachment()) {
            chip.Content = ChipContentType.BOMB;
            return true;
        }
        return false;
    }

    bool AddChipMoveCounter(Chip chip) {
        if (chip.canHaveMoveCount()) {
            chip.MovesCount = 0;
            return true;
        }
        return false;
    }

    bool AddChipSpike(Chip chip) {
        if (chip.canHaveSpikes()) {
            chip.Spiked = true;
            return true;
        }
        return false;
    }

    bool AddChipChameleon(Chip chip) {
        if (chip.canBeChameleon()) {
            chip.Chameleon = true;
            return true;
        }
        return false;
    }

    static System.Random random = new System.Random();
    /// <summary>
    /// Chain count runs from 1 to CHAINS_MAX - 1, since System.Random excludes the upper bound.
    /// </summary>
    bool AddChipChain(Chip chip) {
        if (chip.canHaveChains()) {
            chip.Chains = random.Next(1, Chip.CHAINS_MAX);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Links the chip with the first unlinked neighbour in the order left, right, y - 1, y + 1, and
    /// marks both chips so each points at the other.
    /// </summary>
    bool AddChipLink(Chip chip, Layer layer) {
        // An already linked chip is refused, so this method never gives a chip a second link.
        if (chip.Linked != Chip.LinkedSide.NONE) {
            return false;
        }

        Chip leftNeighbor = layer.GetChip(chip.Position.x - 1, chip.Position.y);
        Chip rightNeighbor = layer.GetChip(chip.Position.x + 1, chip.Position.y);
        Chip topNeighbor = layer.GetChip(chip.Position.x, chip.Position.y - 1);
        Chip bottomNeighbor = layer.GetChip(chip.Position.x, chip.Position.y + 1);

        if (leftNeighbor != null && leftNeighbor.Linked == Chip.LinkedSide.NONE) {
            chip.Linked = Chip.LinkedSide.LEFT;
            leftNeighbor.Linked = Chip.LinkedSide.RIGHT;
        } else if (rightNeighbor != null && rightNeighbor.Linked == Chip.LinkedSide.NONE) {
            chip.Linked = Chip.LinkedSide.RIGHT;
            rightNeighbor.Linked = Chip.LinkedSide.LEFT;
        } else if (topNeighbor != null && topNeighbor.Linked == Chip.LinkedSide.NONE) {
            chip.Linked = Chip.LinkedSide.TOP;
            topNeighbor.Linked = Chip.LinkedSide.BOTTOM;
        } else if (bottomNeighbor != null && bottomNeighbor.Linked == Chip.LinkedSide.NONE) {
            chip.Linked = Chip.LinkedSide.BOTTOM;
            bottomNeighbor.Linked = Chip.LinkedSide.TOP;
        } else {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Draws count distinct values from [from, to) by redrawing repeats; count must not exceed to -
    /// from, which AddChipTraits ensures by clamping.
    /// </summary>
    List<int> GenerateRandomNumbers(int from, int to, int count) {
        List<int> numbers = new List<int>(count);
        
        for(int i = 0; i < count; i++) {
            int number;
            do {
                number = random.Next(from, to);
            } while(numbers.Contains(number));
            numbers.Add(number);
        }

        return numbers;
    }

    /// <summary>
    /// Fisher-Yates shuffle on a copied array, where each position swaps with a random one at or
    /// after it.
    /// </summary>
    public static IEnumerable<T> RandomPermutation<T>(IEnumerable<T> sequence) {
        T[] retArray = sequence.ToArray();

        for (int i = 0; i < retArray.Length - 1; i += 1) {
            int swapIndex = random.Next(i, retArray.Length);
            if (swapIndex != i) {
                var temp = retArray[i];
                retArray[i] = retArray[swapIndex];
                retArray[swapIndex] = temp;
            }
        }
        return retArray;
    }

    int RandomRange(int start, int end) {
        return Random.Range(start, end);
    }

    /// <summary>
    /// Maps values 0 to 9 to digits and higher values to letters from 'A', so 11 becomes 'B'.
    /// </summary>
    public char TypeToChar(ChipType type) {
        int typeInt = (int) type;
        if (typeInt <= 9) {
            return (char) (48 + typeInt);
        }
        return (char)(65 + (typeInt - 10));
    }

    /// <summary>
    /// Picks _chipTypeCount distinct random types and gives each a group count so the totals reach
    /// _groupsCount. The first difficulty / 33 types are limited.
    /// </summary>
    IList<ChipProperty> GetChipPropertyListV4() {
        int limitedTypesLeft = _difficult / 33;

        // For example, 12 groups, 8 types and one limited type give (int)(1.5 + 1) = 2.
        int groupAverageCount = (int) (1f * _groupsCount / _chipTypeCount + limitedTypesLeft); // формула немного кривая, но работает

        int groupsCount = 0;
        int chipTypeCount = 1;
        List<ChipProperty> chipPropertyList = new List<ChipProperty>();
        for (int i = 0; i < _chipTypeCount; i++) {
            ChipType type = ChipType.DUMMY;
            do {
                // Draws from 1 to MAX_CHIP_TYPES inclusive; repeats are redrawn so each type
                // appears once.
                type = (ChipType)Enum.ToObject(typeof(ChipType), RandomRange(1, MAX_CHIP_TYPES + 1));
            } while (chipPropertyList.Exists(p => p.Type == type));

            bool isLimited = limitedTypesLeft > 0;

            int maxDiff = 2;

            // With an average of 2, a = -2 is raised to 1 and b = 3, so an unlimited type draws 1
            // or 2 groups; limited types always draw 1 or 2.
            int a = groupAverageCount - maxDiff - 2;
            if (a <= 0) {
                a = 1;
            }
            int b = groupAverageCount + maxDiff - 1;
            int groupCount = isLimited ? RandomRange(1, 3) : RandomRange(a, b);

            // chipTypeCount counts types done including this one, so the trim keeps one group in
            // reserve for each type still to come.
            if (groupsCount + groupCount + (_chipTypeCount - chipTypeCount) > _groupsCount) {
                groupCount -= groupsCount + groupCount + (_chipTypeCount - chipTypeCount) - _groupsCount;
            }

            groupsCount += groupCount;
            chipTypeCount++;

            chipPropertyList.Add(new ChipProperty(type, groupCount, isLimited));

            limitedTypesLeft -= 1;
        }

        int dealtGroupsCount = chipPropertyList.Sum(p => p.GroupCount);
        int index = 0;
        int chipPropertyCount = chipPropertyList.Count;
        // Leftover groups go round-robin to unlimited types only, one at a time, until the total
        // matches _groupsCount.
        while (dealtGroupsCount < _groupsCount) {
            ChipProperty chipProperty = chipPropertyList[index++ % chipPropertyCount];
            if (chipProperty.IsLimited) {
                continue;
            }
            chipProperty.GroupCount++;
            dealtGroupsCount++;
        }
        return chipPropertyList;
    }

    /// <summary>
    /// Builds a rich-text swatch of two block characters for debug logs; any type not listed gets
    /// an empty colour.
    /// </summary>
    public string ChipSymbol(ChipType type) {
        string color = string.Empty;
        switch (type) {
            case ChipType.CHIP_1:
                color = "#C991E8";
                break;
            case ChipType.CHIP_2:
                color = "#FF04FB";
                break;
            case ChipType.CHIP_3:
                color = "#15CD53";
                break;
            case ChipType.CHIP_4:
                color = "#FEF9A0";
                break;
            case ChipType.CHIP_5:
                color = "#EC2C32";
                break;
            case ChipType.CHIP_6:
                color = "#893547";
                break;
            case ChipType.CHIP_7:
                color = "#90F4F5";
                break;
            case ChipType.CHIP_8:
                color = "#485BEF";
                break;
            case ChipType.CHIP_9:
                color = "#0C7EFF";
                break;
            case ChipType.CHIP_10:
                color = "#A011DA";
                break;
            case ChipType.CHIP_11:
                color = "#FFC344";
                break;
            case ChipType.CHIP_12:
                color = "#87F133";
                break;
        }
        return "<color=" + color + ">██</color>";
    }


    int RandomOrderKey<T>(T item) {
        return rnd.Next();
    }

    public List<T> Shuffle<T>(List<T> list) {
        return list.OrderBy(item => rnd.Next()).ToList();
    }

    /// <summary>
    /// Expands each type into one entry per group, so a type with 3 groups yields 3 entries of
    /// group count 1.
    /// </summary>
    public List<ChipProperty> ToFlatPropList(IList<ChipProperty> list) {
        List<ChipProperty> listProp = new List<ChipProperty>();
        foreach (ChipProperty prop in list) {
            for (int i = 0; i < prop.GroupCount; i++) {
                listProp.Add(new ChipProperty(prop.Type, 1, prop.IsLimited));
            }
        }
        return listProp;
    }

    /// <summary>
    /// Puts the tile on the requested layer if it still has free DUMMY slots. Otherwise it goes to
    /// the nearest layer with room, trying the lower index before the higher at each distance.
    /// </summary>
    void AddChipToMap(Dictionary<int, List<QueueChipProperty>> chipMap, int layerIdx, QueueChipProperty property) {
        if (chipMap[layerIdx].Count < _level.Layers[layerIdx].ChipsCount(ChipType.DUMMY)) {
            chipMap[layerIdx].Add(property);
        } else {
            for (int i = 1; i < _level.Layers.Count; i++) {
                int idx = layerIdx - i;
                if (idx >= 0 && chipMap[idx].Count < _level.Layers[idx].ChipsCount(ChipType.DUMMY)) {
                    chipMap[idx].Add(property);
                    break;
                }
                idx = layerIdx + i;
                if (idx < _level.Layers.Count && chipMap[idx].Count < _level.Layers[idx].ChipsCount(ChipType.DUMMY)) {
                    chipMap[idx].Add(property);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Lowers difficulty once by the configured step when this level's recorded failures reach the
    /// configured threshold, then floors it at 0.
    /// </summary>
    void CorrectDifficultAccordingTries() {
        Debug.Log("Correct difficult");
        ServerConfig.CommonSettingsDO settings = Singleton<ServerConfig>.Instance.Config.Common;
        if (PlayerData.Instance.GetLevelFails(_level.Id) >= settings.FailsBeforeDifficultChange) {
            _difficult -= settings.DifficultChange;
        }

        if (_difficult < 0) {
            _difficult = 0;
        }

    }
}
