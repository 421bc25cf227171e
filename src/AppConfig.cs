// Build settings read by the editor's paths.
public class AppConfig
{
	public static readonly AppConfig DEFAULT = new AppConfig();
	public bool BUILD_TO_WEBPLAYER;
}
