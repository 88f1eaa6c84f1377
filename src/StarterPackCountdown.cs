/*
 * Shows the time left on the starter pack offer, measured from the saved "StarterPackShown" time
 * plus the configured duration against server time, and refreshes it every frame. With popup set,
 * expiry swaps to the last chance text; without it, expiry raises the shop's last chance event and
 * hides this object. The "StarterPackLastChance" pref records expiry, 2 from the popup and 1
 * otherwise, and any positive value skips the timer on enable. Without popup, the object also
 * hides when the starter pack is bought and stops listening when disabled.
 */
using Bravinor;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class StarterPackCountdown : MonoBehaviour
{
    [SerializeField] bool popup;
    [SerializeField] Text textToSet;
    [SerializeField] GameObject timeoutTexts;
    [SerializeField] GameObject lastChanceText;

    string localizedString;
    
    public void OnEnable()
    {
        // Any positive value means the offer already ran out, whichever mode saved it.
        if (PlayerPrefs.GetInt("StarterPackLastChance", 0) > 0)
        {
            if (popup)
                SetTextLastChance();
            else
                Close();            
        }
        else
        {
            // CheckInitial returns false after it has already closed the object or scheduled the
            // last chance, so the timer starts only while time remains.
            if(CheckInitial())
            {
                StartCoroutine(UpdateTimer());

                // OnDisable removes this handler for every non-popup instance, even if it was
                // never added, which C# treats as doing nothing.
                if (!popup)
                    ShopManager.Instance.OnStarterPackBuy += Close;
            }
        }
    }

    public void OnDisable()
    {
        if (!popup)
            ShopManager.Instance.OnStarterPackBuy -= Close;
    }

    bool CheckInitial()
    {
        if (PlayerPrefs.GetInt("StarterPackPurchased", 0) == 1)
        {
            Close();
            return false;
        }

        DateTime startDate = PlayerPrefsUtils.GetDateTime("StarterPackShown");
        TimeSpan diff = ConsoleUtils.Instance.ServerTime.Subtract(startDate); 
        // Example: a duration of 86400 seconds with the offer shown 3600 seconds ago leaves 82800
        // seconds.
        TimeSpan timeLeft = TimeSpan.FromSeconds(ServerConfig.Instance.Config.StarterPack.Duration) - diff;

        if (timeLeft.TotalSeconds <= 0)
        {
            ScheduleLastChance();
            return false;
        }

        return true;
    }

    IEnumerator UpdateTimer()
    {
        while (true)
        {
            // Waits one frame per pass, so the text updates every frame until time runs out.
            yield return new WaitForEndOfFrame();

            DateTime startDate = PlayerPrefsUtils.GetDateTime("StarterPackShown");
            TimeSpan diff = ConsoleUtils.Instance.ServerTime.Subtract(startDate);
            TimeSpan timeLeft = TimeSpan.FromSeconds(ServerConfig.Instance.Config.StarterPack.Duration) - diff;

            if (timeLeft.TotalSeconds <= 0)
            {
                ScheduleLastChance();
                yield break;
            }

            textToSet.text = TimeFormatter.GetFormattedTime(timeLeft);
        }
    }

    void ScheduleLastChance()
    {
        // With no saved shown time, the object closes instead of entering last chance.
        if (!PlayerPrefsUtils.HasDateTime("StarterPackShown"))
        {
            Close();
            return;
        }

        if (popup)
        {
            PlayerPrefs.SetInt("StarterPackLastChance", 2);
            SetTextLastChance();
        }
        else
        {
            PlayerPrefs.SetInt("StarterPackLastChance", 1);

            // The shop window hooks its starter pack popup's ShowLastChance to this event in
            // Start.
            if (ShopManager.Instance.onShowLastChance != null)
                ShopManager.Instance.onShowLastChance();

            Close();
        }
    }

    void SetTextLastChance()
    {
        timeoutTexts.SetActive(false);
        lastChanceText.SetActive(true);
    }

    void Close()
    {
        if(gameObject != null)
            gameObject.SetActive(false);
    }
}
