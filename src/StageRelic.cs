/// <summary>
/// The game's level table: how many relics each level holds and whether a boss waits in it.
/// </summary>
public class StageRelic : Singleton<StageRelic>
{
	// levels 1 to 10, a line a chapter
	private static readonly int[][] relicMax =
	{
		new int[] { 0, 2, 3, 3, 4, 5, 5, 6, 7, 8 },
		new int[] { 0, 3, 4, 4, 5, 6, 6, 7, 8, 9 },
		new int[] { 3, 4, 5, 5, 6, 7, 7, 8, 9, 10 },
	};
	private static readonly int[][] bossOnOff =
	{
		new int[] { 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 },
		new int[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 1 },
		new int[] { 0, 0, 1, 0, 0, 1, 0, 0, 1, 1 },
	};

	public Level GetLevel(int stage, int level)
	{
		Level data = new Level();
		data.relicMax = relicMax[stage - 1][level - 1];
		data.bossOnOff = bossOnOff[stage - 1][level - 1];
		return data;
	}
}
