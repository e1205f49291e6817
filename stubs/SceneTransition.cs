// Stand-in for the screen transition played when a scene has loaded; nothing is drawn here.
public static class SceneTransition
{
	public static void LoadLevel() {}
}
