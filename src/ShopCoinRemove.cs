/*
 * Flies a coin from where it stands to the shop button along a Bezier path, shrinking or growing
 * it on the way, then shows a burst and hides the coin or returns it to the pool. A tap, the win
 * panel and the map video each start the flight through CoinMove, which builds the path in
 * SetStartMove and starts the move and scale tweens. The three starts differ in end scale, curve,
 * trail and what their completion callback does. Each callback ends in OnMoveComplete. Every tween
 * id goes into animIds, which OnDisable cancels.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShopCoinRemove : MonoBehaviour
{
    public GameObject trailCoin;

    public ParticleSystem trailCoinParticles;

    public GameObject coinBoom;

    public ShopCoinShine _coinShine;

    public Image coinImage;

    public Transform shopBtnTransform;

    /// <summary>
    /// Rebuilt by every SetStartMove call, and CoinMove starts the move along it right after.
    /// </summary>
    LTBezierPath ltPath;

    Vector3 _targetPosition = Vector3.zero;
    Vector3 _startPosition = Vector3.zero;
    Vector3 _controlPoint1 = Vector3.zero;
    Vector3 _controlPoint2 = Vector3.zero;

    /// <summary>
    /// The move takes 0.75 s and the scale takes 1 s, so the completion callback runs while the
    /// scale tween is still going.
    /// </summary>
    float moveTime = 0.75f;
    float scaleTime = 1;

    List<int> animIds = new List<int>();

    void OnMouseDown()

    {
        // A coin already on its way to the shop keeps its one flight.
        if (trailCoin.activeSelf)
            return;
        CoinMoveShop();
    }

    /// <summary>
    /// Stops any flight, scale or hide delay still pending for this coin, and hides the burst so a
    /// reused coin does not appear with it on.
    /// </summary>
    void OnDisable()
    {
        coinBoom.SetActive(false);

        foreach(int id in animIds)
        {
            LeanTween.cancel(id);
        }
    }

    public void CoinMove(float _scale, bool _direct, bool _trail, Action _callback)
    {
        // Whichever entry point is used, the flight always ends at the shop button.
        SetStartMove(shopBtnTransform.position, _direct, _trail);

        gameObject.SetActive(true);
        _coinShine.StartShine();
        // Only the move tween carries the callback, so the reward and OnMoveComplete follow the
        // path's end.
        animIds.Add(LeanTween.move(gameObject, ltPath, moveTime).setEase(LeanTweenType.easeInOutQuad).setOnComplete(_callback).id);
        animIds.Add(LeanTween.scale(gameObject, new Vector2(_scale, _scale), scaleTime).id);
    }

    public void CoinMoveShop()
    {
        Action _callback = () =>
        {
            PlayerData.Instance.CoinsCount++;

            Singleton<AudioController>.Instance.PlaySound(SoundType.GetCoin, false);

            // Each tapped coin lowers the stored shop coin counter by one as it lands.
            PlayerPrefs.SetInt("ShopCoinsCount_", PlayerPrefs.GetInt("ShopCoinsCount_") - 1);
            OnMoveComplete(false);
        };

        CoinMove(0.6f, true, true, _callback);
    }

    public void CoinMoveWinPanel(Action onComplete)
    {
        Action _callback = () =>
        {
            onComplete();

            OnMoveComplete(true);
        };

        CoinMove(0.3f, false, false, _callback);
    }

    public void CoinMoveMapVideo()
    {
        Action _callback = () =>
        {
            PlayerData.Instance.CoinsCount++;

            OnMoveComplete(false);
        };

        CoinMove(0.3f, false, false, _callback);
    }

    /// <summary>
    /// The coin image hides for 0.3 s under the burst. It is switched back on before the coin is
    /// pooled or disabled, so the next use starts visible.
    /// </summary>
    public void OnMoveComplete(bool returnToPool)
    {
        coinBoom.SetActive(true);
        coinImage.enabled = false;

        animIds.Add(LeanTween.delayedCall(0.3f, () =>
        {
            trailCoin.SetActive(false);
            coinImage.enabled = true;

            if (returnToPool)
            {
                GameManager.Instance.pool.ReturnObjectToPool(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }

        }).id);
    }

    public void SetStartMove(Vector3 _targetPos, bool _direct, bool _trail)
    {
        // Built from a Vector2, so z becomes 0. The target sits 0.1 units left of the given
        // position.
        _targetPosition = new Vector2(_targetPos.x - 0.1f, _targetPos.y);

        _startPosition = gameObject.transform.position;

        // For x below 0 the factor shrinks by |x|, so _controlPoint1.x is x − 8 when x ≥ 0 and
        // always −8 otherwise. For example, x = −3 gives factor 5 and control x −8, and x = 2
        // gives factor 8 and control x −6.
        float _lineFactor = 8;

        if(_startPosition.x < 0)
        {
            _lineFactor += _startPosition.x;
        }

        if (_direct)
        {
            _controlPoint1 = new Vector3(_startPosition.x - _lineFactor, _startPosition.y, 0);
            _controlPoint2 = new Vector3(_targetPosition.x - 12, _targetPosition.y + 2, 0);
        }
        else
        {
            // With both control points on the endpoints, all four path points lie on the
            // start–target segment, so the coin moves in a straight line.
            _controlPoint1 = _startPosition;
            _controlPoint2 = _targetPosition;
        }

        ltPath = new LTBezierPath(new Vector3[]
            {_startPosition,
             _controlPoint2,
             _controlPoint1,
            _targetPosition});

        if (_trail)
        {
            trailCoin.SetActive(true);
            trailCoinParticles.Play();
        }

        gameObject.SetActive(true);
    }
}
