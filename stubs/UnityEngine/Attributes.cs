// Stand-in for Unity's script attributes (Unity engine): markers only; SerializeField also tells Instantiate to copy a private field.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute {}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	/// <summary>
	/// Here the two platforms are numbered 0 and 1; Unity numbers them 8 and 11.
	/// </summary>
	public enum RuntimePlatform { IPhonePlayer, Android }
	public enum FilterMode { Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { RGBA32 = 4, DXT1 = 10, BGRA32 = 14 }

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
