/*
 * Map tutorial driven by a step counter. Show places the click catcher on map piece 17 and the tap
 * hint 0.15 units to its right. Back clicks advance the steps while currentState is 0 or 1.
 * ClearAll advances one more step and hides the tap hint and background, and catcher clicks are
 * passed on to that piece's MapPiece.
 */
using UnityEngine;

public class TutorialMap : MonoBehaviour {
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private GameObject circleMap;
    [SerializeField]
    private GameObject background;
    [SerializeField]
    private GameObject clickCatcher;
    [SerializeField]
    private GameObject tapMap;
    [SerializeField]
    private GameObject mapPiece17;

    private int currentState = 0;

    public void Show() {
        clickCatcher.transform.position = mapPiece17.transform.position;
        tapMap.transform.position = mapPiece17.transform.position + new Vector3(0.15f, 0f);
        gameObject.SetActive(true);
        Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
    }

    public void OnBackClick() {
        if (currentState > 1) {
            return;
        }

        PlayAnimation();
    }

    public void ClearAll() {
        PlayAnimation();
        tapMap.SetActive(false);
        background.SetActive(false);
    }

    /// <summary>
    /// Trace: 0→1 plays TutorialMap1 with a sound; 1→2 first shows circleMap and clickCatcher, then
    /// plays TutorialMap2 with a sound; 2→3 plays TutorialMap3 silently.
    /// </summary>
    private void PlayAnimation() {
        if (currentState == 1) {
            circleMap.SetActive(true);
            clickCatcher.SetActive(true);
        }

        currentState++;        
        if (currentState < 3) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.Popup);
        }
        animator.Play("TutorialMap" + currentState);
    }

    public void OnClickCatcherClick() {
        mapPiece17.GetComponent<MapPiece>().OnClick();
    }

    public void Hide() {        
        LeanTween.delayedCall(0.3f, () => {            
            gameObject.SetActive(false);
        });
    }
}
