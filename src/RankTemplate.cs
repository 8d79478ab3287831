/// <summary>
/// One local leaderboard row, keyed 1001 onwards, best first.
/// </summary>
public class RankTemplate : Template<RankTemplate>
{
    public int Ranking;
    public string PlayerName = "";
    public string NationalFlag = "";
    public int Exp;
}
