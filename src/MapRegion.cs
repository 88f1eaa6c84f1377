/*
 * Pairs a map index with a piece Id and keeps its progress state in PlayerPrefs under a key built
 * from that Id, reading 0 until first set.
 */
using System;
using UnityEngine;

public class MapRegion {
    public MapRegion() {
        Index = 0;
        PieceId = string.Empty;
    }

    public MapRegion(int index, string pieceId) {
        Index = index;
        PieceId = pieceId;
    }

    public int Index { get; set; }

    public string PieceId { get; set; }

    public AddContentState State {
        get {
            return (AddContentState)PlayerPrefs.GetInt("MapPieceState_" + PieceId, 0);
        }
        set {
            PlayerPrefs.SetInt("MapPieceState_" + PieceId, (int)value);
        }
    }
}
