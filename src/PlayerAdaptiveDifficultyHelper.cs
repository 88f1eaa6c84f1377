using System.Linq;
using System.Text;
using System.Collections.Generic;

using BraviNor;

using Scripts.App;

using UnityEngine;

// Обеспечивает сбор статистики по уровню, расчет поправок в сложности уровня
public class PlayerAdaptiveDifficultyHelper
{
    private List<string> statisticsDifficultyChangeLevels = new List<string>();
    private List<int> statisticsDifficultyChangeFails = new List<int>();

    public PlayerAdaptiveDifficultyHelper()
    {
        LoadData();
    }

    // ----- StatisticsDifficultyModificator private -----
    // Поправка сложности на основе статистики
    private int StatisticsDifficultyModificator
    {
        get
        {
            return PlayerPrefs.GetInt("StatisticsDifficultyModificator", 0);
        }
        set
        {
            PlayerPrefs.SetInt("StatisticsDifficultyModificator", value);
        }
    }

    // Возвращает количество проигрышей уровня для игрока
    public int GetLevelFails(LevelDW levelDW)
    {
        return PlayerPrefs.GetInt("LevelFailed_" + levelDW.LevelId, 0);
    }
    // Увеличивает количество проигрышей уровня для игрока
    public void IncreaseLevelFails(LevelDW levelDW)
    {
        PlayerPrefs.SetInt("LevelFailed_" + levelDW.LevelId, GetLevelFails(levelDW) + 1);

        // Если уровень был только что начат, увеличить количество отчетных провалов 
        if (statisticsDifficultyChangeLevels.LastOrDefault() == levelDW.LevelId)
        {
            statisticsDifficultyChangeFails[statisticsDifficultyChangeLevels.IndexOf(levelDW.LevelId)]++;

            SaveData();
        }
    }
    // Сбрасывает количество проигрышей уровня для игрока
    public void ResetLevelFails(LevelDW levelDW)
    {
        PlayerPrefs.DeleteKey("LevelFailed_" + levelDW.LevelId);
    }


    // Основной метод, который подсчитывает поправку в сложность
    public AdaptiveDifficultyReport GetAdaptiveDifficult(EpisodeDW episodeDW, LevelDW levelDW, int baseDifficult, int maxDifficult)
    {
        AdaptiveDifficultyReport report = new AdaptiveDifficultyReport();

        // Базовые параметры
        report.LevelId = levelDW.LevelId;
        report.BaseDifficulty = baseDifficult;
        report.FinalModificator = 0;


        // Поправки в зависимости от статистики игроков
        if (ServerConfig.Instance.Config.Common.SDChangeEnabled)
        {
            ChangeDifficultForStatistics(episodeDW, levelDW, report);
        }

        // Поправки в зависимости от доп. условий (поведенческая модель)
        // Вечером накидывать бонус игрокам, которые играют с 18 до 23 часов.
        if (ServerConfig.Instance.Config.Common.EDChangeEnabled)
        {
            ChangeDifficultForEvening(episodeDW, report);
        }

        // Бесконечные жизни
        if (ServerConfig.Instance.Config.Common.ULDChangeEnabled)
        {
            ChangeDifficultForUnlimitedLives(episodeDW, report);
        }

        // Покупка
        if (ServerConfig.Instance.Config.Common.PDChangeEnabled)
        {
            ChangeDifficultForPurchases(report);
        }


        // Проверка на минимальную/максимальную сумму поправок (из админки)
        report.FinalModificator = Mathf.Clamp(report.FinalModificator, ServerConfig.Instance.Config.Common.ADFinalCoefficientMin, ServerConfig.Instance.Config.Common.ADFinalCoefficientMax);
        report.PreFinalDifficulty = report.BaseDifficulty + report.FinalModificator;



        // Проверка на максимум, который не должен превысить предварительный рассчёт
        if (maxDifficult > 0)
        {
            report.MaxDifficulty = maxDifficult;
        }
        else
        {
            report.MaxDifficulty = baseDifficult;
        }

        if (report.PreFinalDifficulty > report.MaxDifficulty)
        {
            report.PreFinalDifficulty = report.MaxDifficulty;
        }

        report.FinalDifficulty = report.PreFinalDifficulty;



        // Поправки, которые делаются от текущей сложности, а не к предварительному рассчёту
        
        // Фейлы
        if (ServerConfig.Instance.Config.Common.FDChangeEnabled)
        {
            ChangeDifficultForFails(episodeDW, levelDW, report);
        }


        // Ограничения минимальной сложности (если она дошла до нуля или ниже)
        if (report.FinalDifficulty < 1)
        {
            report.FinalDifficulty = 1;
        }        

        // Вернуть сложность уровня и объект report со всеми данными для вывода в аналитику.     
        return report;
    }


    // Далее - методы, реализующие адаптацию по разным критериям

    private void ChangeDifficultForStatistics(EpisodeDW episodeDW, LevelDW levelDW, AdaptiveDifficultyReport report)
    {
        // Адаптация не работает на первом эпизоде и на линиях
        if (episodeDW.IsFirstEpisode || !episodeDW.IsMainLineEpisode)
        {
            report.StatisticsUsed = false;
            report.JustRecalculated = false;
            report.StatisticsFailCount = 0;
            report.StatisticsModificator = 0;
            return;
        }

        // Пересчет статистики адаптации, если уровень еще не был начат
        if (!levelDW.IsLevelStartRegistered)
        {
            statisticsDifficultyChangeLevels.Add(levelDW.LevelId);
            statisticsDifficultyChangeFails.Add(0);

            // Оставляем в массиве проверяемых уровней только данные обо всех предыдущих уровнях (наиболее активных и одно количество провалов текущего уровня)
            while (statisticsDifficultyChangeLevels.Count > ServerConfig.Instance.Config.Common.SDChangeLevels + 1)
            {
                statisticsDifficultyChangeLevels.RemoveAt(0);
                statisticsDifficultyChangeFails.RemoveAt(0);
            }

            SaveData();

            RecalculateStatisticsModificator(episodeDW, levelDW);

            report.JustRecalculated = true;
        }
        else
        {
            report.JustRecalculated = false;
        }

        report.StatisticsUsed = true;
        report.StatisticsFailCount = GetStatisticsFailsCount();
        report.StatisticsModificator = StatisticsDifficultyModificator;
        report.FinalModificator += report.StatisticsModificator;
    }

    private void RecalculateStatisticsModificator(EpisodeDW episodeDW, LevelDW levelDW)
    {
        if (episodeDW.EpisodeId == 1 && levelDW.Index < 10)
        {
            StatisticsDifficultyModificator = 0;
            return;
        }

        if (statisticsDifficultyChangeLevels.Count < ServerConfig.Instance.Config.Common.SDChangeLevels + 1)
        {
            StatisticsDifficultyModificator = 0;
            return;
        }

        int sumFails = GetStatisticsFailsCount();

        // Изменить сложность на предыдущую: за X и более провалов
        if (sumFails >= ServerConfig.Instance.Config.Common.SDChangeMaxFails)
        {
            StatisticsDifficultyModificator -= ServerConfig.Instance.Config.Common.SDChangeStep;
        }
        // Изменить сложность на следующую: за Y и менее провалов
        else if (sumFails <= ServerConfig.Instance.Config.Common.SDChangeMinFails)
        {
            StatisticsDifficultyModificator += ServerConfig.Instance.Config.Common.SDChangeStep;
        }

        // Контролируем, чтобы поправка не превысила значений, установленных в RemoteConfig            
        StatisticsDifficultyModificator = Mathf.Clamp(StatisticsDifficultyModificator, ServerConfig.Instance.Config.Common.SDChangeMinCoefficient, ServerConfig.Instance.Config.Common.SDChangeMaxCoefficient);
    }

    // Количество провалов в последних прогнанных уровнях (кроме текущего)
    private int GetStatisticsFailsCount()
    {
        if (statisticsDifficultyChangeFails.Count > ServerConfig.Instance.Config.Common.SDChangeLevels)
        {
            return statisticsDifficultyChangeFails.GetRange(0, ServerConfig.Instance.Config.Common.SDChangeLevels).Sum();
        }
        else
        {
            return statisticsDifficultyChangeFails.Sum();
        }
    }

    // Поправка сложности за провалы плеером, вычисляется на лету
    private void ChangeDifficultForFails(EpisodeDW episodeDW, LevelDW levelDW, AdaptiveDifficultyReport report)
    {
        int fails = GetLevelFails(levelDW);

        report.FailsCount = fails;

        int failsCycle = fails / ServerConfig.Instance.Config.Common.FDChangeCycle;

        // Если из-за количества провалов нужно применить поправку
        if (failsCycle > 0)
        {
            int remainder = fails % ServerConfig.Instance.Config.Common.FDChangeCycle;

            // Если плейер в момент проигрыша находится в повторном цикле с предбонусом, не применяем полную поправку
            if (remainder < ServerConfig.Instance.Config.Common.FDChangePlays)
            {
                report.FailsModificator = -ServerConfig.Instance.Config.Common.FDChange * failsCycle;
            }
            else
            {
                report.FailsModificator = -ServerConfig.Instance.Config.Common.FDChange * (failsCycle - 1);
            }

            report.FinalDifficulty += report.FailsModificator;
        }
        // Если в данный момент провалы цикла
        else
        {
            report.FailsModificator = 0;
        }
    }

    // Адаптация сложности в вечернее время
    private void ChangeDifficultForEvening(EpisodeDW episodeDW, AdaptiveDifficultyReport report)
    {
        report.IsEveningSession = IsEveningSession();

        if (report.IsEveningSession && !episodeDW.IsFirstEpisode)
        {
            report.EveningSessionModificator = ServerConfig.Instance.Config.Common.EDChange;
            report.FinalModificator += report.EveningSessionModificator;
        }
        else
        {
            report.EveningSessionModificator = 0;
        }
    }

    private bool IsEveningSession()
    {
        int hour = ConsoleUtils.Instance.ServerTime.Hour;
        return hour >= 18 && hour <= 22;
    }

    private void ChangeDifficultForUnlimitedLives(EpisodeDW episodeDW, AdaptiveDifficultyReport report)
    {
        report.IsUnlimitedLives = IsUnlimitedLives();

        if (report.IsUnlimitedLives && !episodeDW.IsFirstEpisode)
        {
            report.UnlimitedLivesModificator = ServerConfig.Instance.Config.Common.ULDChange;
            report.FinalModificator += report.UnlimitedLivesModificator;
        }
        else
        {
            report.UnlimitedLivesModificator = 0;
        }
    }

    private bool IsUnlimitedLives()
    {
        return LivesController.Instance.IsLivesUnlimited;
    }


    private void ChangeDifficultForPurchases(AdaptiveDifficultyReport report)
    {
        report.SessionWithPurchase = PlayerProfile.Instance.SessionWithPurchase;

        if (report.SessionWithPurchase && report.FinalModificator > 0)
        {
            report.FinalModificator = 0;
        }
    }


    private void LoadData()
    {
        var data = PlayerPrefs.GetString("StatisticsDifficultyData", string.Empty);

        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        var lines = data.Split(new[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);
            
        statisticsDifficultyChangeLevels.Clear();
        statisticsDifficultyChangeFails.Clear();

        foreach (var line in lines)
        {
            var fields = line.Split(',');

            statisticsDifficultyChangeLevels.Add(fields[0]);
            statisticsDifficultyChangeFails.Add(int.Parse(fields[1]));
        }
    }

    private void SaveData()
    {
        StringBuilder data = new StringBuilder();

        for (int i = 0; i < statisticsDifficultyChangeLevels.Count; i++)
        {
            data.Append(statisticsDifficultyChangeLevels[i]);
            data.Append(",");
            data.AppendLine(statisticsDifficultyChangeFails[i].ToString());
        }

        PlayerPrefs.SetString("StatisticsDifficultyData", data.ToString());
    }
}
