/// <summary>
/// One level's row of the level table.
/// </summary>
public class Level
{
	public int relicMax;
	public int bossOnOff;					// 0 = no boss
}
