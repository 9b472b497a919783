// Stand-in for Unity: the inspector and Burst attributes that src/ puts on its classes and fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class HideInInspector : Attribute { }
    public partial class PropertyAttribute : Attribute { }
    public partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public partial class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace Unity.Burst
{
    public partial class BurstCompileAttribute : Attribute { }
}
