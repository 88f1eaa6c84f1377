using BraviNor;
using Bravinor;

using UnityEngine;

public class EventsController : Singleton<EventsController>
{
    #region Consts

    private const string QuestShipStartTimeKey = "QuestShipStartTime";
    private const string QuestShipSecondsKey = "QuestShipSeconds";
    private const string QuestShipNoUseTimerKey = "QuestShipNoUseTimer";

    #endregion

    #region Properties

    /// <summary>
    /// Cобытие "Корабль с заданием" не требует отношения ко времени
    /// по прописанному сценарию, если игрок прошел до эпизода 38 в часы доступности
    /// ивента, то дальнейшей доступности эвента без перерыва по времени организовано не будет
    /// </summary>
    public bool QuestShipNoUseTimer
    {
        get { return PlayerPrefs.GetInt(QuestShipNoUseTimerKey, 0) == 1; }
        set { PlayerPrefs.SetInt(QuestShipNoUseTimerKey, value ? 1 :0); }
    }

    /// <summary>
    /// Запущен ли сейчас таймер ивента "Корабль с заданием"
    /// </summary>
    public bool QuestShipActive
    {
        get
        {
            return PlayerPrefsUtils.HasDateTime(QuestShipStartTimeKey);
        }
    }

    /// <summary>
    /// Не закончилось ли время ивента "корабль с заданием"
    /// </summary>
    public bool QuestShipTimeNotOver
    {
        get
        {
            return this.QuestShipActive && this.QuestShipTimer > 0;
        }
    }

    /// <summary>
    /// Возвращает время разрешенное для использования в сессии ивента "Корабль с заданием"
    /// </summary>
    public int QuestShipTimer
    {
        get
        {
            int seconds = PlayerPrefs.GetInt(QuestShipSecondsKey);
            int timePassed = (int)(ConsoleUtils.Instance.ServerTime - PlayerPrefsUtils.GetDateTime(QuestShipStartTimeKey)).TotalSeconds;
            int timeLeft = seconds - timePassed;

            return timeLeft;
        }
    }

    #endregion

    #region Public
    /// <summary>
    /// Включение режима ивента "Корабль с заданием" на заданное кол-во секунд
    /// Установка ключей в зависимости от переданного параметра seconds
    /// </summary>
    /// <param name="seconds">Длительность ивента в секундах</param>
    public void EnableQuestShip(int seconds)
    {
        if (this.QuestShipActive)
        {
            return;
        }

        PlayerPrefsUtils.SetDateTime(QuestShipStartTimeKey, ConsoleUtils.Instance.ServerTime);
        PlayerPrefs.SetInt(QuestShipSecondsKey, seconds);
    }
    #endregion
}
