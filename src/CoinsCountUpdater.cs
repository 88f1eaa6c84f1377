/*
 * Keeps a UI Text showing the player's coin count: it refreshes once on enable, then on every
 * PlayerData coin event until disabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Слушает событие обновления монет и обновляет текст.
/// </summary>
public class CoinsCountUpdater : MonoBehaviour {
	public Text coinsText;


	private void OnEnable() {
		UpdateCoinsCount();

		PlayerData.Instance.UpdateCoinsCount += UpdateCoinsCount;
	}


	private void OnDisable() {
		// Instance may already be gone during teardown.
		if (PlayerData.Instance != null)
			PlayerData.Instance.UpdateCoinsCount -= UpdateCoinsCount;
	}


	public void UpdateCoinsCount() {
		coinsText.text = PlayerData.Instance.CoinsCount.ToString().ArabicFix();
	}
}
