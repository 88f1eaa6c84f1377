/*
 * Base for tutorials that tie one category to the static completion record kept in TutorialBase.
 */
using UnityEngine;

public abstract class TutorialCore : MonoBehaviour 
{
	public TutorialCategory tutorialCategory;

	public bool IsTutorialCompleted()
	{
		return TutorialBase.IsTutorialCompleted(tutorialCategory);
	}

	public void SetTutorialCompleted()
	{
		TutorialBase.SetTutorialCompleted(tutorialCategory);
	}
}
