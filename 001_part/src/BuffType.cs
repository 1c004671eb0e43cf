/// <summary>
/// Buff type codes and buff IDs; DashBoard refuses item use under ABNORMAL_5.
/// </summary>
public static class BuffType
{
	public const int ElementLVUpATK = 1;
	public const int DEF_RATE_BOOST = 2;
	public const int DEFENSE_BOOST = 4;
	public const int ATK_RATE_BOOST = 5;
	public const int REV_BOOST = 7;
	public const int DAMAGE_BACK = 103;
}

public enum BuffID
{
	ABNORMAL_5 = 105,
}
