/*
 * Plays a tap-to-break floor sequence. Each enable shows the first crack and creates a fake floor
 * instance. Activate pauses the game window and starts listening for taps, and each tap shows the
 * next crack with a sound and a screen shake. When the taps run past the last crack, a coroutine
 * plays the explosion, starts the next level and cleans up. It then prepares again for a following
 * hidden level, or otherwise deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrackAnimator : MonoBehaviour {
    [SerializeField]
    private List<GameObject> cracks = new List<GameObject>();
    [SerializeField]
    private Transform objectsParent;
    [SerializeField]
    private GameObject userTapDetector;
    [SerializeField]
    private GameObject cracksCanvas;
    [SerializeField]
    private TutorialChipContent tutorialCracks;
    [SerializeField]
    private ScreenShaker shaker;
    [SerializeField]
    private GameObject fakeFloorPrefab;

    private GameObject fakeFloor;
    /// <summary>
    /// Index of the crack currently shown; it runs from 0 up to cracks.Count, and reaching Count
    /// triggers the explosion.
    /// </summary>
    private int step;

    private void OnEnable() {
        Prepare();
    }

    public void Prepare() {
        cracksCanvas.SetActive(true);
        step = 0;
        // Prepare needs at least one entry in cracks.
        cracks[step].SetActive(true);
        fakeFloor = Instantiate(fakeFloorPrefab, objectsParent);
    }

    public void Activate() {
        GameWindow.Instance.IsPaused = true;
        userTapDetector.SetActive(true);
        // The cracks tutorial is shown only while its PlayerPrefs flag is still 0, which is also
        // the default when the flag is unset.
        if (PlayerPrefs.GetInt("TutorialType" + TutorialType.Cracks, 0) == 0) {
            tutorialCracks.Show();
        }
    }

    public void OnUserClick() {
        step++;

        // Example with three cracks: taps 1 and 2 switch to cracks[1] and cracks[2]; tap 3 makes
        // step 3 and starts the explosion, which then hides cracks[2].
        if (step < cracks.Count) {
            Singleton<AudioController>.Instance.PlaySound(SoundType.FloorTap);
            cracks[step - 1].SetActive(false);
            cracks[step].SetActive(true);
            shaker.Shake();
        }
        else {
            StartCoroutine(AnimExplosion());
        }
    }

    private IEnumerator AnimExplosion() {
        Singleton<AudioController>.Instance.PlaySound(SoundType.FloorExpl);
        ScreenLock.Instance.Activate(false);
        userTapDetector.SetActive(false);
        objectsParent.gameObject.SetActive(true);
        yield return new WaitForEndOfFrame();
        GameWindow.Instance.ActivateExplosionTint();
        cracks[step - 1].SetActive(false);

        GameManager.Instance.StartNextLevel();
        yield return new WaitForSeconds(0.1f);
        GameWindow.Instance.DeactivateExplosionTint();
        Resizer.Instance.DiminishForHidden();

        yield return new WaitForSeconds(1.5f);
        ScreenLock.Instance.Deactivate();
        // Cleanup runs before Prepare, so the old fake floor is destroyed before the field is
        // overwritten by a new instance.
        CleanAfterAnim();
        if (GameManager.Instance.IsNextLevelHidden()) {
            Prepare();
        }        
        else {
            gameObject.SetActive(false);
        }        
    }

    private void CleanAfterAnim() {
        objectsParent.gameObject.SetActive(false);
        Resizer.Instance.DiminishFakeFloor();
        Destroy(fakeFloor);
    }    
}
