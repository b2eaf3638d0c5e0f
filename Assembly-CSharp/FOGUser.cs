/// <summary>
/// Holds one user's id, name, country, xp, coins and admin flag; strings start empty, not null.
/// </summary>
public class FOGUser
{
	public double userId;
	public string userName = "";
	public string country = "";
	public double xp;
	public double coins;
	public bool isAdmin;
}
