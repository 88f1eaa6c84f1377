/*
 * Maps an episode number to one of the WindowStyle assets assigned in the inspector, so window
 * visuals follow the episode. Awake publishes the component as the static Instance. The
 * parameterless ChooseStyle reads the selected episode from GameStateManager and delegates to the
 * numbered overload.
 */
using UnityEngine;
using System.Collections.Generic;

public enum WindowStyles
{
    Style1, //yellow
    Style2, //blue
    Style3, //white
    Style4, //magenta
    Style5, //blue / orange
    Style6  //yellow /cyan
}

public class GameWindowStyle : MonoBehaviour
{
    public List<WindowStyle> windowStyle = new List<WindowStyle>();

    /// <summary>
    /// Set in Awake; a later instance waking overwrites it.
    /// </summary>
    public static GameWindowStyle Instance;

    public void Awake()
    {
        Instance = this;
    }

    public WindowStyle ChooseStyle()
    {
        int episodeNum = GameStateManager.Instance.SelectedEpisode;

        return ChooseStyle(episodeNum);
    }

    public WindowStyle ChooseStyle(int episodeNum)
    {
        // Unlisted episodes, such as 5 or 12, get Style1 like 0, 6 and 17. If the list holds no
        // asset with the wanted style, Find returns null.
        switch (episodeNum)
        {
            case 0:
            case 6:
            case 17:
                return windowStyle.Find(st => st.style == WindowStyles.Style1);

            case 3:
            case 10:
            case 13:
                return windowStyle.Find(st => st.style == WindowStyles.Style2);

            case 4:
            case 11:
                return windowStyle.Find(st => st.style == WindowStyles.Style3);


            case 1:
            case 7:
                return windowStyle.Find(st => st.style == WindowStyles.Style4);

            case 2:
            case 8:
                return windowStyle.Find(st => st.style == WindowStyles.Style5);

            case 9:
            case 14:
                return windowStyle.Find(st => st.style == WindowStyles.Style6);

            default:
                return windowStyle.Find(st => st.style == WindowStyles.Style1);
        }
    }
}
