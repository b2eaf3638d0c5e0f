/// <summary>
/// Holds one score entry: a user's id and name, score, time and rank.
/// </summary>
public class FOGScore
{
	public double userId;
	public string userName = "";
	public double score;
	public double time;
	public double rank;
}
