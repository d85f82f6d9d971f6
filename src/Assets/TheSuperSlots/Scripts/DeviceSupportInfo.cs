// The graphics folder for the screen: named after the resolution type that SceneStartPoint picked from the screen width.
public class DeviceSupportInfo
{
	public static string GraphicPrefix
	{
		get
		{
			switch (SceneStartPoint.RESOLUTION_TYPE)
			{
				case SceneStartPoint.SHD_RESOLUTION_TYPE: return "SHD";
				case SceneStartPoint.FHD_RESOLUTION_TYPE: return "FHD";
				case SceneStartPoint.HD_RESOLUTION_TYPE: return "HD";
				case SceneStartPoint.SSD_RESOLUTION_TYPE: return "SSD";
				default: return "SD";
			}
		}
	}
}
