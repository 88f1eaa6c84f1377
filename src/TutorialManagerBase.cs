/*
 * Contract each tutorial manager fills: whether any tutorial of type T is active, and which one.
 */
using UnityEngine;

public abstract class TutorialManagerBase<T> : MonoBehaviour where T : TutorialBase
{
    public abstract bool IsAnyTutorialActive();

    public abstract T GetActiveTutorial();
}
