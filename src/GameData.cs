/*
 * Holds one session-wide flag on a class derived from Singleton.
 */
using UnityEngine;

public class GameData : Singleton<GameData> {
    public GameData() {

    }

    /// <summary>
    /// Starts false, as auto-properties default, until a caller sets it.
    /// </summary>
    public bool LogoAlreadyShowed {
        get; set;
    }
}
