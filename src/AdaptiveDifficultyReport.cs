/*
 * Holds the inputs and intermediate results of one adaptive difficulty calculation as public
 * fields, and ReportToString renders them as a multi-line text block. Each optional adjustment
 * section (statistics, evening session, unlimited lives, purchase, fails) is printed only when its
 * flag in the shared ServerConfig Common settings is enabled, so that config must be reachable
 * when ReportToString runs. This class only reads the fields, so their meaning comes from whatever
 * code fills them.
 */
using System.Text;

/// <summary>
/// Class for debugging AD.
/// </summary>
public class AdaptiveDifficultyReport
{
	public string LevelId;
	public int BaseDifficulty;

	public bool StatisticsUsed;
	public bool JustRecalculated;
	public int StatisticsFailCount;
	public int StatisticsModificator;

    public bool IsEveningSession;
    public int EveningSessionModificator;

    public bool IsUnlimitedLives;
    public int UnlimitedLivesModificator;

    public bool SessionWithPurchase;

	public int FinalModificator;

	public int MaxDifficulty;
	public int PreFinalDifficulty;

	public int FailsCount;
	public int FailsModificator;

	public int FinalDifficulty;

	public string ReportToString()
	{
		StringBuilder sbuilder = new StringBuilder();

		sbuilder.AppendLine("Level ID: " + LevelId);
		sbuilder.AppendLine("Base Difficulty: " + BaseDifficulty);
		// Each block ends with an empty line, so sections are separated by blank lines.
		sbuilder.AppendLine();

		if(Singleton<ServerConfig>.Instance.Config.Common.SDChangeEnabled)
        {
		    sbuilder.AppendLine("Statistics Used: " + StatisticsUsed);
		    sbuilder.AppendLine("Just Recalculated: " + JustRecalculated);
		    sbuilder.AppendLine("Fails Count: " + StatisticsFailCount);
		    // Positive modifiers get an explicit plus sign: 3 prints "+3". Zero prints "0", and
		    // negatives keep their own minus, so -2 prints "-2".
		    sbuilder.AppendLine("Modificator: " + (StatisticsModificator > 0 ? "+" + StatisticsModificator : StatisticsModificator.ToString()));
		    sbuilder.AppendLine();
        }

        if (Singleton<ServerConfig>.Instance.Config.Common.EDChangeEnabled)
        {
            sbuilder.AppendLine("Evening Session: " + IsEveningSession);
            sbuilder.AppendLine("Modificator: " + (EveningSessionModificator > 0 ? "+" + EveningSessionModificator : EveningSessionModificator.ToString()));
            sbuilder.AppendLine();
        }

        if(Singleton<ServerConfig>.Instance.Config.Common.ULDChangeEnabled)
        {
            sbuilder.AppendLine("Unlimited Lives: " + IsUnlimitedLives);
            sbuilder.AppendLine("Modificator: " + (UnlimitedLivesModificator > 0 ? "+" + UnlimitedLivesModificator : UnlimitedLivesModificator.ToString()));
            sbuilder.AppendLine();
        }

        if (Singleton<ServerConfig>.Instance.Config.Common.PDChangeEnabled)
        {
            // Unlike the other sections, the purchase section prints only the flag, because there
            // is no modificator field for it.
            sbuilder.AppendLine("Session with purchase: " + SessionWithPurchase);
            sbuilder.AppendLine();
        }

		// The final modificator and both difficulties are printed unconditionally, whichever
		// config-gated sections above were shown.
		sbuilder.AppendLine("Final Modificator : " + FinalModificator);

		sbuilder.AppendLine("Max Difficulty : " + MaxDifficulty);
		sbuilder.AppendLine("PreFinal Difficulty : " + PreFinalDifficulty);
		sbuilder.AppendLine();

		if(Singleton<ServerConfig>.Instance.Config.Common.FDChangeEnabled)
		{
			sbuilder.AppendLine("Fails Count: " + FailsCount);
			sbuilder.AppendLine("Modificator: " + (FailsModificator > 0 ? "+" + FailsModificator : FailsModificator.ToString()));
			sbuilder.AppendLine();
		}

		sbuilder.AppendLine("FINAL DIFFICULTY : " + FinalDifficulty);

		return sbuilder.ToString();
	}
}
