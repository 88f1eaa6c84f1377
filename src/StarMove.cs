/*
 * Plays a star's arrival each time its object is enabled. The star starts at StartScale and
 * shrinks to normal size over 0.4 s, then plays a particle burst and shakes the win panel. After
 * 0.8 s the sprite moves to its final sorting order.
 */
using UnityEngine;

public class StarMove : MonoBehaviour
{

    [SerializeField]
    private Vector3 StartScale = new Vector3(6,6,6);

    [SerializeField]
    private SpriteRenderer _starSprite;

    [SerializeField]
    private int _starOrderFin;

    [SerializeField]
    private ParticleSystem _burst;

    /// <summary>
    /// Ids of the two tweens, kept so OnDisable can cancel them if the object is disabled
    /// mid-animation.
    /// </summary>
    private int[] animIds = new int[2];
    private int initialSortingOrder;

    private const float ANM_TM = 0.4f;


    private void OnEnable()
    {
        // Stored on every enable so OnDisable can undo the order change made after 0.8 s.
        initialSortingOrder = _starSprite.sortingOrder;
        gameObject.transform.localScale = StartScale;
        ScaleDown();
        
    }

    void ScaleDown()
    {
        animIds[0] = LeanTween .scale (gameObject, Vector3 .one, ANM_TM) .setOnComplete (() =>
        {
        _burst.Play();
        WinPanel.Instance.ScreenShake();
        }).id;
        //sprite sorting after scale animation
        animIds[1] = LeanTween.delayedCall (0.8f, () =>
        {
        _starSprite.sortingOrder = _starOrderFin;
        }).id;
    }

    public void OnDisable()
    {
        _starSprite.sortingOrder = initialSortingOrder; //back to default state
        foreach (int id in animIds)
        {
            LeanTween .cancel (id);
        }

    }
}
