// Stand-in for retinaPro's retinaProAtlasController (outside atlas-switching library): names the device whose art set fits the
// screen. The Android sets are named by the screen's shorter side (android640, android800, android1200); the nearest one to
// Screen's size is picked. Setting (environment): RETINAPRO_DEVICE forces a name.
using System;
using UnityEngine;

public class retinaProAtlasController
{
	static int[] _sizes = new int[] { 640, 800, 1200 };

	public static string realDeviceName
	{
		get
		{
			string forced = Environment.GetEnvironmentVariable("RETINAPRO_DEVICE");
			if (!string.IsNullOrEmpty(forced))
				return forced;
			int side = Mathf.Min(Screen.width, Screen.height);
			int best = _sizes[0];
			foreach (int size in _sizes)
				if (Mathf.Abs(size - side) < Mathf.Abs(best - side))
					best = size;
			return "android" + best;
		}
	}

	// The device whose atlases are in use: the real one, as every set exists here.
	public static string currentDeviceName
	{
		get { return realDeviceName; }
	}
}
