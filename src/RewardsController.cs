/*
 * Tracks a daily login reward cycle in PlayerPrefs: the last rewarded day and month, the first
 * day, the reward step and a missed-day flag. SetStart reads today's day and month from
 * ConsoleUtils.ServerTime, and it must run before SetRewardsPanel compares them with the saved
 * day. SaveNowDay then records today and advances the step. Only day-of-month and month are kept,
 * with no year.
 */
using UnityEngine;

public class RewardsController : MonoBehaviour 
{
	public static RewardsController Instance;


    public int SaveDay
    {
        get
        {
            return PlayerPrefs.GetInt("save_day", 0);
        }
        set
        {
            PlayerPrefs.SetInt("save_day", value);
        }
    }
    public int SaveMonth
    {
        get
        {
            return PlayerPrefs.GetInt("save_month", 0);
        }
        set
        {
            PlayerPrefs.SetInt("save_month", value);
        }
    }
    public int StartDay
    {
        get
        {
            return PlayerPrefs.GetInt("start_day", 0);
        }
        set
        {
            PlayerPrefs.SetInt("start_day", value);
        }
    }
    public int StartMonth
    {
        get
        {
            return PlayerPrefs.GetInt("start_month", 0);
        }
        set
        {
            PlayerPrefs.SetInt("start_month", value);
        }
    }

    public int DayRewards
    {
        get
        {
            return PlayerPrefs.GetInt("rew_day", 0);
        }
        set
        {
            PlayerPrefs.SetInt("rew_day", value);
        }
    }
    public int DayNoRewards
    {
        get
        {
            return PlayerPrefs.GetInt("no_rew_day", 0);
        }
        set
        {
            PlayerPrefs.SetInt("no_rew_day", value);
        }
    }

    public int NowDay;
    public int NowMonth;
	
	void Start () 
	{
		Instance = this;
        // The missed-day flag starts each session cleared.
        DayNoRewards = 0;
	}
	
	public void OnApplicationPause(bool pause)
	{
        // On resume the date is refreshed only once an earlier SetStart has activated rewards.
        if (pause == false && PlayerPrefs.GetInt("ActivatedRewards",0) > 0)
        {
		    SetStart();
        }
	}
	
	public void SetStart()
	{
        PlayerPrefs.SetInt("ActivatedRewards", 1);
		NowDay = Bravinor.ConsoleUtils.Instance.ServerTime.Day;
        NowMonth = Bravinor.ConsoleUtils.Instance.ServerTime.Month;

		// StartDay 0 means no start was stored, so the first call takes today as both the start
		// and the last saved day.
		if(StartDay == 0)
        {
			SaveDay = NowDay;
			SaveMonth = NowMonth;

			StartDay = NowDay;
            StartMonth = NowMonth;
        }

		if(DayRewards < 1)
			DayRewards = 1;
    }
	
	public bool SetRewardsPanel()
	{
		// Returns true when a reward is due, and sets DayNoRewards to 1 when a day was missed.
		// Example: saved 5 March and now 5 April gives true with the flag set.
		if(SaveDay == NowDay && SaveMonth != NowMonth)
		{
			DayNoRewards = 1;
            return true;
        }
		
		if(SaveDay != NowDay)
		{
			
			// Examples: saved 5 and now 7 in the same month breaks the streak, but now 6 does not.
			// Saved 31 January and now 1 February gives −30 with NowDay 1, so the streak holds;
			// now 2 February breaks it.
			if(NowDay - SaveDay > 1 && SaveMonth == NowMonth)
			{
				DayNoRewards = 1;
			}
			if(NowDay - SaveDay >= 1 && SaveMonth != NowMonth)
			{
				DayNoRewards = 1;
			}	
			if(NowDay - SaveDay < 0 && SaveMonth != NowMonth && NowDay > 1)
			{
				DayNoRewards = 1;
			}	
            return true;
        }
        return false;
	}
	
	public void SaveNowDay()
	{
		SaveDay = NowDay;
		SaveMonth = NowMonth;
		
		DayRewards ++;
		// Steps cycle from 1 to 5; after 5 the next step is 1.
		if(DayRewards > 5)
			DayRewards = 1;
			
        DayNoRewards = 0;
	}

}
