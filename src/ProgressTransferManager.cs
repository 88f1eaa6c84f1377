using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Базовый класс сценариев переноса прогресса игрока
/// </summary>
public abstract class BaseProgressTransferScenario
{
    /// <summary>
    /// Возвращает сгенерированный в дочерних классах идентификатор
    /// </summary>
    public abstract string ScenarioId { get; }
    /// <summary>
    /// Возвращает версию, до которой выполняется сценарий обновления прогресса
    /// </summary>
    public abstract int PreviousVersion { get; }
    /// <summary>
    /// Возвращает версию, в которой должен быть запущен сценарий обновления прогресса
    /// </summary>
    public abstract int CurrentVersion { get; }

    /// <summary>
    /// Признак того, что перенос прогресса по требуемому сценарию выполнен
    /// </summary>
    protected bool IsCompleted
    {
        get { return PlayerPrefs.GetInt("TransferProgress_" + this.ScenarioId, 0) == 1; }
        set { PlayerPrefs.SetInt("TransferProgress_" + this.ScenarioId, 1); }
    }

    /// <summary>
    /// Проверяет соответствует ли обновление приложения, по которому был запущен сценарий, настройкам сценария и могут ли быть перенесены данные
    /// </summary>
    public bool IsMatchConditions()
    {
        return (!this.IsCompleted &&
                GameData.Instance.PreviousAppVersion <= this.PreviousVersion &&
                GameData.Instance.CurrentAppVersion >= this.CurrentVersion);
    }

    /// <summary>
    /// Выполняет перенос прогресса по текущему сценарию
    /// </summary>
    public abstract void TransferProgress();

    /// <summary>
    /// перенос прогресса с одного эпизода на другой
    /// </summary>
    /// <param name="oldEpisodeId">Id эпизода с которого переносится прогресс</param>
    /// <param name="newEpisodeId">Id эпизода на который переносится прогресс</param>
    protected void MoveEpisodeProgress(int oldEpisodeId, int newEpisodeId)
    {
        EpisodeDW newEpisodeDW = LevelsStorage.Instance.Episode(newEpisodeId) as EpisodeDW;
        if (newEpisodeDW == null)
        {
            return;
        }

        this.MoveLevelsProgress(oldEpisodeId, newEpisodeId, newEpisodeDW.Levels);
        this.MoveChestsProgress(oldEpisodeId, newEpisodeId, newEpisodeDW.Chests);
    }

    /// <summary>
    /// Перенос прогреса уровней с одного эпизода на другой
    /// </summary>
    /// <param name="oldEpisodeId">Id эпизода с которого переносится прогресс</param>
    /// <param name="newEpisodeId">Id эпизода на который переносится прогресс</param>
    /// <param name="newLevelsList">Список уровней для переноса прогресса</param>
    protected void MoveLevelsProgress(int oldEpisodeId, int newEpisodeId, List<LevelDW> newLevelsList)
    {
        foreach (LevelDW newLevelDW in newLevelsList)
        {
            string oldLevelKey = newLevelDW.LevelId.Replace("epi" + newEpisodeId, "epi" + oldEpisodeId);

            //Перенос признака о прохождении уровня
            if (LevelsStorage.Instance.IsLevelCompleted(oldLevelKey))
            {
                LevelsStorage.Instance.SetLevelCompleted(newLevelDW.LevelId, false);
                LevelsStorage.Instance.DeleteLevelCompleted(oldLevelKey, false);

                newLevelDW.BestScore = PlayerPrefs.GetInt("BestResult_" + oldLevelKey, -1);
                PlayerPrefs.DeleteKey("BestResult_" + oldLevelKey);
            }

            //Перенос признака о регистрации старта уровней
            if (PlayerPrefs.GetInt("LevelStartRegistered_" + oldLevelKey, 0) == 1)
            {
                newLevelDW.SetLevelStartRegistered();
                PlayerPrefs.DeleteKey("LevelStartRegistered_" + oldLevelKey);
            }

            //Перенос признака количества проигрышей уровнения при переходе для адаптивной сложности
            if (PlayerPrefs.HasKey("LevelFailed_" + oldLevelKey))
            {
                PlayerPrefs.SetInt("LevelFailed_" + newLevelDW.LevelId, PlayerPrefs.GetInt("LevelFailed_" + oldLevelKey));
                PlayerPrefs.DeleteKey("LevelFailed_" + oldLevelKey);
            }
        }

        LevelsStorage.Instance.SaveCompletedLevels();
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Перенос прогреса сундуков с одного эпизода на другой
    /// </summary>
    /// <param name="oldEpisodeId">Id эпизода с которого переносится прогресс</param>
    /// <param name="newEpisodeId">Id эпизода на который переносится прогресс</param>
    /// <param name="newChestsList">Список уровней для переноса прогресса</param>
    protected void MoveChestsProgress(int oldEpisodeId, int newEpisodeId, List<ChestDW> newChestsList)
    {
        foreach (ChestDW newChest in newChestsList)
        {
            string oldChestKey = newChest.Id.Replace("Epi" + newEpisodeId, "Epi" + oldEpisodeId);

            //Перенос статуса сундука
            if (PlayerPrefs.HasKey("ChestState_" + oldChestKey))
            {
                PlayerPrefs.SetInt("ChestState_" + newChest.Id, PlayerPrefs.GetInt("ChestState_" + oldChestKey));
                PlayerPrefs.DeleteKey("ChestState_" + oldChestKey);
            }
        }
    }
}

/// <summary>
/// Диспетчер переноса прогресса игрока между эпизодами
/// </summary>
public class ProgressTransferManager : Singleton<ProgressTransferManager>
{
    private List<BaseProgressTransferScenario> scenarioList;

    public ProgressTransferManager()
    {
        this.scenarioList = new List<BaseProgressTransferScenario>
        {
            new Scenario_v120()
        };
    }

    /// <summary>
    /// Запускает процесс переноса прота
    /// </summary>
    public void TransferProgress()
    {
        foreach (BaseProgressTransferScenario scenario in this.scenarioList)
        {
            if (scenario.IsMatchConditions())
            {
                scenario.TransferProgress();
            }
        }
    }
}

/// <summary>
/// Класс сценария переноса прогресса для версии 120
/// </summary>
public class Scenario_v120 : BaseProgressTransferScenario
{
    public override string ScenarioId
    {
        get { return "Scenario_v120"; }
    }

    public override int PreviousVersion
    {
        get { return 100; }
    }

    public override int CurrentVersion
    {
        get { return 120; }
    }

    public override void TransferProgress()
    {
        // Перенос прогресса между эпизодами согласно инструкции DESIGN-14393:
        this.MoveEpisodeProgress(4, 5);
        this.MoveEpisodeProgress(3, 4);
        this.MoveEpisodeProgress(14, 3);
        this.MoveEpisodeProgress(12, 40);
        this.MoveEpisodeProgress(18, 41);
        this.MoveEpisodeProgress(13, 42);

        // Исправление старых сохранений в соответствии с актуальным порядком обучения и прочими исправлениями 
        this.FixNewElements();

        // Обновление сохранений, связанных с печатями
        this.UpdateSealsProgress();

        this.IsCompleted = true;
    }

    /// <summary>
    /// Вспомогательный метод исправлений в связи с переносом эпизодов
    /// </summary>
    private void FixNewElements()
    {
        // Исправление непредвиденных возникающих сундуков
        LevelDW level = LevelsStorage.Instance.Episode(2).Level(6) as LevelDW;
        if (level.IsCompleted)
        {
            ChestDW chest = new ChestDW(0, "Chest_Epi2");
            chest.State = AddContentState.Received;

            TutorialBase.SetTutorialCompleted(TutorialCategory.LevelsPack3AfterChest);
        }

        // Исправление остальных лагов в работе обучения
        MapPieceDW pieceMap = new MapPieceDW("Map12");
        if ((int) pieceMap.State >= 20)
        {
            TutorialBase.SetTutorialCompleted(TutorialCategory.LevelsPack2MapTotems);
        }

        pieceMap = new MapPieceDW("Map1");
        if ((int) pieceMap.State >= 20)
        {
            TutorialBase.SetTutorialCompleted(TutorialCategory.LevelsPack5MapQuestShip);
        }

        ChestDW finalChest = new ChestDW(0, "FinalChest_Epi5");
        if ((int) finalChest.State >= 20)
        {
            TutorialBase.SetTutorialCompleted(TutorialCategory.LevelsPack6FinalChestReceived);
        }

        // В данном сценарии требуется зафиксировать существующие эпизоды,
        // так как могут быть переходы между ними для различных версий
        // В актуальной версии этого быть не должно (либо выполняется почение последнего перехода, либо фиксация за счет серверного конфига)
        for (int i = 0; i < LevelsStorage.Instance.EpisodeCount; i++)
        {
            EpisodeDW episode = LevelsStorage.Instance.EpisodeAtIndex(i) as EpisodeDW;

            if (episode.IsMainLineEpisode || episode.IsQuestShipEpisode)
            {
                GameData.Instance.SetCompletedLevelsSavedCount(episode.EpisodeId, episode.CompletedLevelCount);
            }
        }

        // Хардфикс доступности карты кораблей в демо-версии
        MapPieceDW mapShipsPieceDW = new MapPieceDW("Map7");
        if ((int)mapShipsPieceDW.State > 0)
        {
            mapShipsPieceDW.State = AddContentState.Closed;
        }

        MapPieceDW mapPiece1 = new MapPieceDW("Map1");
        if ((int) mapPiece1.State >= 40)
        {
            EventsController.Instance.QuestShipNoUseTimer = true;
        }
    }

    /// <summary>
    /// Вспомогательный метод для проставления печатей по результатам изменений
    /// </summary>
    private void UpdateSealsProgress()
    {
        ChestDW beginningSealChest = new ChestDW(0, "Chest_Epi0_1");
        if ((int) beginningSealChest.State >= 20)
        {
            GameData.Instance.SealsUnlocked = true;
            GameData.Instance.NewSealsReceived = true;
            GameData.Instance.ShowSealsAdaptationTutorial = true;

            TutorialBase.SetTutorialCompleted(TutorialCategory.LevelsPack1FirstSeal);

            SealDW.SetSealReceived(1);
        }

        if (TutorialBase.IsTutorialCompleted(TutorialCategory.TotemsIntro))
        {
            GameData.Instance.TotemsWonSeal = true;

            SealDW.SetSealReceived(2);

            TutorialBase.SetTutorialCompleted(TutorialCategory.TotemsNoSpins);
            TutorialBase.SetTutorialCompleted(TutorialCategory.TotemsSealWon);
        }

        ChestDW seal3 = new ChestDW(0, "Chest_Epi2");
        if ((int) seal3.State >= 20)
        {
            SealDW.SetSealReceived(3);
        }

        LevelDW episode4Level3 = LevelsStorage.Instance.FindBonusEpisode().Level(3) as LevelDW;
        if (episode4Level3.IsCompleted)
        {
            SealDW.SetSealReceived(4);
        }

        ChestDW seal5 = new ChestDW(0, "FinalChest_Epi5");
        if ((int) seal5.State >= 20)
        {
            SealDW.SetSealReceived(5);
        }
    }
}
