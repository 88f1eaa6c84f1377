/*
 * Describes a quest by index and Id. Its progress state is stored in PlayerPrefs under a key built
 * from the Id, so quests with the same Id share it.
 */
using System;
using UnityEngine;

public class Quest {
    public Quest() {
        Index = 0;
        Id = string.Empty;
    }

    public Quest(int index, string id) {
        Index = index;
        Id = id;
    }

    public int Index { get; set; }

    public string Id { get; set; }

    public AddContentState State {
        get {
            return (AddContentState)PlayerPrefs.GetInt("QuestState_" + Id, 0);
        }
        set {
            PlayerPrefs.SetInt("QuestState_" + Id, (int)value);
        }
    }

    public bool IsCompleted {
        get {
            // Compares the stored number directly, so Received or any higher state counts as
            // completed; an unset key reads 0.
            return PlayerPrefs.GetInt("QuestState_" + Id, 0) >= (int)AddContentState.Received;
        }
    }
}
