using UnityEngine;
using UnityEngine.UI;

public class ScoreEffect : MonoBehaviour {
	public Text ScoreText;
	public Text HitText;

    const int MIN_HIT_COUNT = 3;

	public void SetCombo(int score, int hit = 0)
	{
		// The score always shows; the combo text appears only from three hits.
		ScoreText.text = score.ToString();
		HitText.text = hit >= MIN_HIT_COUNT ? hit + " COMBO" : string.Empty;
	}
	public void SetDisable()
    {
        GameManager.Instance.pool.ReturnObjectToPool(gameObject);
	}
}
