/*
 * Assigns the player to two independent A/B test groups and reports them to Google Analytics as
 * custom dimensions. Each group is stored as an int in PlayerPrefs under its own key, so it
 * survives restarts, and None (0) means not yet assigned. SetABTestValues must run before
 * SetGADimensions, because dimensions are only sent for assigned groups.
 */
using BraviNor;
using Bravinor;

using UnityEngine;

public class ABTestsManager : Singleton<ABTestsManager> 
{
    #region Enums

    public enum ABTestBoosterPacks
	{
		None = 0,
		One = 1,
		Three = 2
	}

	public enum ABTestStarterPacks
	{
		None = 0,
		Flat = 1,
		Glass = 2
	}

    #endregion

    #region Properties

    // Тестовая группа огромных бустерных комбо. 0 - не присвоена, 1 - группа 1 (тестовый), 2 - группа 2 (контрольный)
	public ABTestBoosterPacks ABTestBoosterPacksValue
    {
        // A missing key reads as None, which is the state SetABTestValues checks before assigning.
        get { return (ABTestBoosterPacks) PlayerPrefs.GetInt("ABTestBoosterPacksValue", (int) ABTestBoosterPacks.None); }
		private set { PlayerPrefs.SetInt("ABTestBoosterPacksValue", (int) value); }
    }

    // Тестовая группа начальных паков. 0 - не присвоена, 1 - группа 1 (тестовый), 2 - группа 2 (контрольный)
	public ABTestStarterPacks ABTestStarterPacksValue
    {
		get { return (ABTestStarterPacks) PlayerPrefs.GetInt("ABTestStarterPacksValue", (int) ABTestStarterPacks.None); }
		private set { PlayerPrefs.SetInt("ABTestStarterPacksValue", (int) value); }
    }

    #endregion

    #region Public

    // Установить значения для AB-тестов
    public void SetABTestValues()
    {
        // Assignment happens only on first launch, so a player left as None after that stays
        // unassigned and sends no dimension.
        if (ConsoleUtils.Instance.IsFirstLaunch && ABTestBoosterPacksValue == ABTestBoosterPacks.None)
        {
			// Random.value lies in [0, 1], giving a roughly even split; exactly 0.5 falls to
			// Three.
			if (UnityEngine.Random.value < 0.5f)
            {
				ABTestBoosterPacksValue = ABTestBoosterPacks.One;
            }
            else
            {
				ABTestBoosterPacksValue = ABTestBoosterPacks.Three;
            }
        }

		if (ConsoleUtils.Instance.IsFirstLaunch && ABTestStarterPacksValue == ABTestStarterPacks.None)
        {
			if (UnityEngine.Random.value < 0.5f)
            {
				ABTestStarterPacksValue = ABTestStarterPacks.Flat;
            }
            else
            {
				ABTestStarterPacksValue = ABTestStarterPacks.Glass;
            }
        }
    }

    // Установить AB-тестовые значения в дименшены для Google Analytics
    public void SetGADimensions(EventHitBuilder builder)
    {
        if (ABTestBoosterPacksValue != ABTestBoosterPacks.None)
        {
			// ToString sends the enum name, such as "One", rather than its number.
			builder.SetCustomDimension(6, ABTestBoosterPacksValue.ToString());
        }

        if (ABTestStarterPacksValue != ABTestStarterPacks.None)
        {
			builder.SetCustomDimension(7, ABTestStarterPacksValue.ToString());
        }
    }

    #endregion
}
