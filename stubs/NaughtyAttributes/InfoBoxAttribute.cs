// Stand-in for NaughtyAttributes: the InfoBox attribute, a note shown in the Unity editor only.
using System;

namespace NaughtyAttributes
{
	/// <summary>
	/// NaughtyAttributes also defines Warning and Error; this stub has only Normal.
	/// </summary>
	public enum EInfoBoxType
	{
		Normal
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class InfoBoxAttribute : Attribute
	{
		public readonly string Text;
		public readonly EInfoBoxType Type;

		public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal)
		{
			Text = text;
			Type = type;
		}
	}
}
