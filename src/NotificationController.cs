/*
 * Schedules local notifications for full lives, offer endings and the double reward when the app
 * is paused or quit. It cancels them all when the app starts or resumes, so they only fire while
 * the app is away. Each notification has a fixed numeric id from NotificationID, and SceneToOpen
 * reads the id that launched the app to pick a window. Delays are computed from config values and
 * PlayerPrefs timestamps measured against ConsoleUtils.ServerTime. Every schedule goes through
 * ScheduleNotification, which requires notifications to be both enabled and registered.
 */
using System;
using System.Collections.Generic;
using Bravinor;
using BraviNor;
using UnityEngine;


public class NotificationController : Singleton<NotificationController>
{
    /// <summary>
    /// These ids are passed to the platform module. GetHashCode on these int-backed values returns
    /// the same numbers.
    /// </summary>
    public enum NotificationID
    {
        Default = 0,
        Lives = 1000,
        ShopOffer = 2000,
        ThreeStars1 = 3000,
        ThreeStars2 = 3001,
        DoubleReward = 4000,
    }

    public  WindowName SceneToOpen() {
        int idNotif = PlatformUtils.Notifications.GetStartedNotificationId();

        // Ids below 10 mean no notification launched the app. Any id other than Lives and
        // ShopOffer opens the map, for example ThreeStars1 (3000).
        if (idNotif < 10)
            return WindowName.EMPTY;
        else if (idNotif == (int)NotificationID.Lives)
            return WindowName.LEVEL_WINDOW;
        else if (idNotif == (int)NotificationID.ShopOffer)
            return WindowName.SHOP_WINDOW_FROM_MAP;
        else
            return WindowName.MAP_WINDOW;
    }

    void Start()
    {
        OnAppStartAndBecomeActive();
    }    

    protected void OnApplicationQuit()
    {
        // Registration is not checked here, but ScheduleNotification checks it for every call.
        if (PlayerData.Instance.IsNotificationsEnabled) {
            ScheduleFullLives();
            ScheduleShopOfferEnd();
            ScheduleThreeStarsOfferEnd();
            ScheduleDoubleAward();
        }
    }

    protected void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (PlayerData.Instance.IsNotificationsEnabled&&PlayerPrefs.GetInt("RegisteredForNotif",0)==1)
            {
                ScheduleFullLives();
                ScheduleShopOfferEnd();
                ScheduleThreeStarsOfferEnd();
                ScheduleDoubleAward();
            }
        }
        else
        {
            OnAppStartAndBecomeActive();
        }
    }


    /// <summary>
    /// Обработчик запуска и перехода из фона.
    /// </summary>
    private void OnAppStartAndBecomeActive()
    {
        PUNotificationsModule notifModule = PlatformUtils.Notifications;
        List<int> list = new List<int>();
        // Cancelling every id on start and resume removes reminders that would otherwise fire
        // while the player is in the game.
        list.Add(NotificationID.Lives.GetHashCode());
        list.Add(NotificationID.DoubleReward.GetHashCode());
        list.Add(NotificationID.ShopOffer.GetHashCode());
        list.Add(NotificationID.ThreeStars1.GetHashCode());
        list.Add(NotificationID.ThreeStars2.GetHashCode());
        notifModule.CancelAllNotifications(list);
    }

    private void ScheduleFullLives() {
        // Scheduled only when the player has no lives left.
        if (LivesController.Instance.LivesCount > 0)
            return;
        // Time to full lives from zero: the time left on the current life plus a full period for
        // each other one. Example: 200 + 600 × 4 = 2600 s.
        int toFullSec = Singleton<ServerConfig>.Instance.Config.Common.OneLiveTime*(Singleton<ServerConfig>.Instance.Config.Common.NominalLives - 1) + LivesController.Instance.NextLifeTimer;
        ScheduleNotification(NotificationID.Lives.GetHashCode(), toFullSec, GetNotifMessage(NotificationID.Lives));
    }
    public void ScheduleShopOfferEnd()
    {
        if (!OfferController.Instance.ShopOfferActive())
            return;
        var offer = Singleton<ServerConfig>.Instance.Config.ShopOffer;
        // A negative NotificationTime turns this reminder off.
        if (offer.NotificationTime < 0)
            return;
        DateTime showDate = PlayerPrefsUtils.GetDateTime("OfferShownPopup"+OfferType.ShopOffer);
        double sec = (Singleton<ConsoleUtils>.Instance.ServerTime - showDate).TotalSeconds;
        // Fires NotificationTime seconds before the offer expires. Example: OfferTime 86400,
        // NotificationTime 3600, popup shown 20000 s ago gives 62800 s. A moment already passed
        // schedules nothing.
        double time = offer.OfferTime - offer.NotificationTime - sec;
        if (time <= 0)
            return;
        ScheduleNotification(NotificationID.ShopOffer.GetHashCode(), (long)time, GetNotifMessage(NotificationID.ShopOffer));
    }

    public void ScheduleThreeStarsOfferEnd()
    {
        if (!OfferController.Instance.GetThreeStarsActive())
            return;
        var offer = Singleton<ServerConfig>.Instance.Config.ThreeStarsOffer;
        if (offer.NotificationTime1 < 0 && offer.NotificationTime2 < 0)
            return;
        DateTime showDate = PlayerPrefsUtils.GetDateTime("OfferShownPopup" + OfferType.GetThreeStars);
        double sec = (Singleton<ConsoleUtils>.Instance.ServerTime - showDate).TotalSeconds;
        // Two independent reminders; each is skipped when its setting is negative or its moment
        // has passed.
        double time1 = offer.OfferTime - offer.NotificationTime1 - sec;
        double time2 = offer.OfferTime - offer.NotificationTime2 - sec;
        if (offer.NotificationTime1 >= 0 && time1 > 0)
            ScheduleNotification(NotificationID.ThreeStars1.GetHashCode(), (long)time1, GetNotifMessage(NotificationID.ThreeStars1));
        if (offer.NotificationTime2 >= 0 && time2 > 0)
            ScheduleNotification(NotificationID.ThreeStars2.GetHashCode(), (long)time2, GetNotifMessage(NotificationID.ThreeStars2));
    }

    public void ScheduleDoubleAward()
    {
        // cDRn gates this reminder, and cDRt is added to the stored start as a number of seconds
        // to give the end.
        if (!Singleton<ServerConfig>.Instance.Config.cDRn)
            return;
        DateTime bonusStart = PlayerPrefsUtils.GetDateTime("CrystalsDoubleBonusActivated");
        DateTime bonusEnd = bonusStart+TimeSpan.FromSeconds(Singleton<ServerConfig>.Instance.Config.cDRt);
        if (Singleton<ConsoleUtils>.Instance.ServerTime > bonusEnd)
            return;
        // Finds the next same-time-of-day point after the start by counting calendar days.
        // Example: start on the 10th at 15:00, now the 12th at 09:00. Then i = 3, nextDay is the
        // 13th at 15:00, and the notification is set 10 minutes before it.
        int i = (Singleton<ConsoleUtils>.Instance.ServerTime.Date - bonusStart.Date).Days+1;
        DateTime nextDay = bonusStart+TimeSpan.FromDays(i);
        if (nextDay > bonusEnd)
            return;
        double notifInSec = (nextDay - Singleton<ConsoleUtils>.Instance.ServerTime).TotalSeconds-TimeSpan.FromMinutes(10).TotalSeconds;
        ScheduleNotification(NotificationID.DoubleReward.GetHashCode(), (int)notifInSec, GetNotifMessage(NotificationID.DoubleReward));
    }

    private string GetNotifMessage(NotificationController.NotificationID notifId)
    {
        // Each localized template gets a symbol at {0}. An id with no case yields an empty string.
        string text = string.Empty;
        switch (notifId)
        {
            case NotificationID.Lives:
                text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("notification_FullLives"), "❤");
                break;
            case NotificationID.ShopOffer:
                text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("notification_DoubleOffer"), "☺\uFE0F");
                break;
            case NotificationID.ThreeStars1:
            case NotificationID.ThreeStars2:
                text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("notification_ThreeStarsOffer"), "⚡");
                break;
            case NotificationID.DoubleReward:
                text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("notification_DoubleAward"), "♨");
                break;
            default:
                break;
        }
        return text;
    }

    /// <summary>
    /// Отправка нотификации.
    /// </summary>
    private void ScheduleNotification(int notificationId, long timeInSec, string message)
    {
        // Both the enabled setting and the RegisteredForNotif flag must be set. The message is
        // used as the title, with no subtitle.
        if (!PlayerData.Instance.IsNotificationsEnabled || PlayerPrefs.GetInt("RegisteredForNotif", 0) != 1)
            return;
        string title = message;
        string subTitle = null;
        PlatformUtils.Notifications.ScheduleNotification(notificationId, timeInSec, title, subTitle);
    }

}
