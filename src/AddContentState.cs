/// <summary>
/// Stages of a wooden box reward, with values that rise as the box moves from closed to utilized.
/// The values are spaced apart, and ShownInLevels sits at 15 between Found and Received, so
/// ordering by value follows the stage order.
/// </summary>
public enum AddContentState
    {
        /// <summary>
        /// Wooden box is closed
        /// </summary>
        Closed = 0,

        /// <summary>
        /// Wooden box has been found
        /// </summary>
        Found = 10,

        /// <summary>
        /// Wooden box has been shown in levels panel
        /// </summary>
        ShownInLevels = 15,

        /// <summary>
        /// Wooden box has been received for success.
        /// </summary>
        Received = 20,

        /// <summary>
        /// Wooden box has been shown on map.
        /// </summary>
        ShownOnMap = 30,

        /// <summary>
        /// Popup with wooden box has been shown.
        /// </summary>
        PopupShown = 40,

        /// <summary>
        /// Wooden box has been utilized.
        /// </summary>
        Utilized = 50
    }
