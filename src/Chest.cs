/*
 * Describes a chest by index and Id. Its progress state is stored in PlayerPrefs under a key built
 * from the Id, so chests with the same Id share one state.
 */
using System;
using UnityEngine;

public class Chest {

    public Chest() {
        Index = 0;
        Id = string.Empty;
    }

    public Chest(int index, string id) {
        Index = index;
        Id = id;
    }

    public int Index { get; set; }

    public string Id { get; set; }

    public AddContentState State {
        get {
            return (AddContentState)PlayerPrefs.GetInt("ChestState_" + Id, 0);
        }
        set {
            PlayerPrefs.SetInt("ChestState_" + Id, (int)value);
        }
    }

    public bool IsReceived {
        get {
            // Compares the stored number directly, so Received and any state with a higher value
            // count as received; an unset key reads 0.
            return PlayerPrefs.GetInt("ChestState_" + Id, 0) >= (int)AddContentState.Received;
        }
    }
}
