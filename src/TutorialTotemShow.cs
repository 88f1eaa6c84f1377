/*
 * Totem tutorial popup whose TutorialType is set in the inspector. The back click plays TutGirlOut
 * and marks that type done in PlayerPrefs. It reports completion only for TotemsChains or Totems,
 * and deactivates after 0.3 seconds.
 */
using UnityEngine;

public class TutorialTotemShow : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private TutorialType type;

    public void Show() {        
        gameObject.SetActive(true);
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
    }

    public void OnBackClick() {
        animator.Play("TutGirlOut");
        PlayerPrefs.SetInt("TutorialType" + type, 1);
        if (type == TutorialType.TotemsChains) {
            Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("TotemChains");
        } else if (type == TutorialType.Totems) {
            Singleton<AnalyticsController>.Instance.RegisterTutorialCompleted("Totem");
        }
        LeanTween.delayedCall(0.3f, () => {
            gameObject.SetActive(false);
        });
    }
}
