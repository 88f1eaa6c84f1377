/*
 * Plays the Logo animation only while GameData's LogoAlreadyShowed flag is unset, then sets the
 * flag.
 */
using UnityEngine;
using BraviNor;


public class TitleMainScript : MonoBehaviour
{
    private void Awake()
    {
        if (!Singleton<GameData>.Instance.LogoAlreadyShowed)
        {
            gameObject.GetComponent<Animator>().Play("Logo");
            Singleton<GameData>.Instance.LogoAlreadyShowed = true;
        }
    }
}
