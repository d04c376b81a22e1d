/// <summary>
/// Settings kept across scene loads.
/// </summary>
public static class StaticClass
{
	public static int language;
	public static int sensorangle;
	public static int testsopen;
	public static int actionsopen;
	public static int cmdsopen;
	public static int mblock;
}
