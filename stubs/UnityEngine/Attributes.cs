// Stand-in for Unity's script attributes (only the ones the game uses): markers, no behaviour but SerializeField.
using System;

namespace UnityEngine
{
	/// <summary>
	/// These attributes drop their arguments, unlike Unity's, which keep them in public fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
	public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
	public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	public sealed class TextAreaAttribute : Attribute { }
}

namespace UnityEngine.Scripting
{
	public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine.Serialization { }
