/*
 * Singleton holding inspector-assigned sprite arrays and choosing chip, content, countdown, chain
 * and spikes sprites. Chip arrays are indexed by (int)chipType - 1, so enum value 1 maps to index
 * 0. The level style is checked before the exclusive-skin flag, and that flag defers to the
 * starter-pack A/B test to choose between the super-glass and flat sets. Countdown and chain
 * lookups clamp their step and treat 0 as no sprite.
 */
using UnityEngine;

public class SpritesManager : Singleton<SpritesManager> {
	public Sprite GoldKeySprite;

	public Sprite[] NormalChipSprites = new Sprite[16];
	public Sprite[] AdvancedChipSprites = new Sprite[16];
	public Sprite[] GoldChipSprites = new Sprite[16];
	public Sprite[] FlatChipSprites = new Sprite[16];
	public Sprite[] SuperGlassChipSprites = new Sprite[16];

	public Sprite[] ContentSprites = new Sprite[3];

	public Sprite[] CountdownSprites = new Sprite[9];
	public Sprite[] ChainSprites = new Sprite[3];
	public Sprite[] SpikesNewAnimatedSprites = new Sprite[2];


	public Sprite GetChipSpriteForGame(ChipType chipType, LevelStyle style) {
		// Only the game-board lookup swaps gold chips for the key sprite in quest-chain episodes;
		// GetChipSpriteForUI skips this check.
		if (chipType == ChipType.CHIP_GOLD && GameManager.Instance.EpisodeDW.IsQuestChainsEpisode)
			return GoldKeySprite;

		if (style == LevelStyle.Glass)
			return AdvancedChipSprites[(int) chipType - 1];

		if (style == LevelStyle.Gold)
			return GoldChipSprites[(int) chipType - 1];

		if (GameData.Instance.ExclusiveGemsSkinEnabled) {
			// Это ABTest делали позже, так что проверим, и если нет - выводим обычный
			if (Singleton<ABTestsManager>.Instance.ABTestStarterPacksValue == ABTestsManager.ABTestStarterPacks.Glass)
				return SuperGlassChipSprites[(int) chipType - 1];
			return FlatChipSprites[(int) chipType - 1];
		}

		return NormalChipSprites[(int) chipType - 1];
	}


	public Sprite GetChipSpriteForUI(ChipType chipType, LevelStyle style) {
		if (style == LevelStyle.Glass)
			return AdvancedChipSprites[(int) chipType - 1];

		if (style == LevelStyle.Gold)
			return GoldChipSprites[(int) chipType - 1];

		if (GameData.Instance.ExclusiveGemsSkinEnabled) {
			// Это ABTest делали позже, так что проверим, и если нет - выводим обычный
			if (Singleton<ABTestsManager>.Instance.ABTestStarterPacksValue == ABTestsManager.ABTestStarterPacks.Glass)
				return SuperGlassChipSprites[(int) chipType - 1];
			return FlatChipSprites[(int) chipType - 1];
		}

		return NormalChipSprites[(int) chipType - 1];
	}


	/// <summary>
	/// Inverse of the other lookups: with the exclusive skin on it returns the normal sprite,
	/// otherwise the exclusive variant the test would show.
	/// </summary>
	public Sprite GetExclusiveSkinSpriteForButton(ChipType chipType) {
		if (GameData.Instance.ExclusiveGemsSkinEnabled)
			return NormalChipSprites[(int) chipType - 1];

		// Это ABTest делали позже, так что проверим, и если нет - выводим обычный
		if (Singleton<ABTestsManager>.Instance.ABTestStarterPacksValue == ABTestsManager.ABTestStarterPacks.Glass)
			return SuperGlassChipSprites[(int) chipType - 1];

		return FlatChipSprites[(int) chipType - 1];
	}


	public Sprite GetContentSprite(ChipContentType contentType) {
		// Zero and negative content types mean no sprite; type 1 maps to index 0.
		if ((int) contentType <= 0)
			return null;
		return ContentSprites[(int) contentType - 1];
	}


	public Sprite GetCountdownSprite(int step) {
		// With 9 countdown sprites, step 12 clamps to 9 and returns index 8; step -3 clamps to 0
		// and returns null.
		step = Mathf.Clamp(step, 0, CountdownSprites.Length);
		if (step == 0)
			return null;
		return CountdownSprites[step - 1];
	}


	public Sprite GetSpikesSprite(bool spikes) {
		return spikes ? SpikesNewAnimatedSprites[0] : SpikesNewAnimatedSprites[1];
	}


	public Sprite GetChainSprite(int step) {
		step = Mathf.Clamp(step, 0, ChainSprites.Length);
		if (step == 0)
			return null;
		return ChainSprites[step - 1];
	}
}
