/*
 * Central sprite lookup for chips, chip contents, countdowns, chains and spikes, reached through
 * the static Instance set in Awake.
 */
using UnityEngine;

public class SpritesSource : MonoBehaviour
{
  public static SpritesSource Instance;
  public Sprite[] ChipSprites = new Sprite[13];
	public Sprite[] AdvancedChipSprites = new Sprite[13];
	public Sprite[] SpecialChipSprites = new Sprite[13];
	public Sprite[] ContentSprites = new Sprite[3];
  public Sprite[] CountdownSprites = new Sprite[10];
  public Sprite[] ChainSprites = new Sprite[3];
  public Sprite[] SpikesSprites = new Sprite[2];


	void Awake()
	{
		Instance = this;
	}


	/// <summary>
	/// Chip types are numbered from 1, so type n uses element n-1; Glass levels use
	/// AdvancedChipSprites, Gold levels SpecialChipSprites, all others ChipSprites.
	/// </summary>
	public Sprite GetSprite(ChipType chipType, string levelId)
	{
		if (LevelsStorage.Instance.GetLevelStyle(levelId) == LevelStyle.Glass)
		{
			return AdvancedChipSprites[(int)chipType - 1];
		}

		if (LevelsStorage.Instance.GetLevelStyle(levelId) == LevelStyle.Gold)
		{
			return SpecialChipSprites[(int)chipType - 1];
		}

		return ChipSprites[(int)chipType - 1];
	}

	public Sprite GetContentSprite(ChipContentType contentType)
	{
		// Content type 0 or below means no content and gives null.
		if (contentType <= 0)
		{
			return null;
		}
		return ContentSprites[(int)contentType - 1];
	}

  public Sprite GetCountdownSprite(int step)
  {
    // Clamped to 0..Length, so step 0 or less gives null and larger steps use the last sprite;
    // e.g. step 12 with ten sprites returns element 9.
    step = Mathf.Clamp(step, 0, CountdownSprites.Length);
    if (step == 0)
    {
      return null;
    }
    return CountdownSprites[step - 1];
  }

  public Sprite GetSpikesSprite(bool spikes)
  {
      // Element 0 with spikes, element 1 without.
      return spikes ? SpikesSprites[0] : SpikesSprites[1];
  }

  public Sprite GetChainSprite(int step)
  {
    // Same clamping as the countdown: step 5 with three chain sprites returns element 2.
    step = Mathf.Clamp(step, 0, ChainSprites.Length);
    if (step == 0)
    {
      return null;
    }
    return ChainSprites[step - 1];
  }
}
