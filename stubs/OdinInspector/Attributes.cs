// Stand-in for Sirenix.OdinInspector: the inspector attributes the app puts on its settings.
// They only carry their arguments; nothing reads them outside the editor.
using System;

namespace Sirenix.OdinInspector
{
    public enum InfoMessageType
    {
        None,
        Info
    }

    public enum ButtonSizes
    {
        Small,
        Medium
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class TitleAttribute : Attribute
    {
        public string Title;
        public TitleAttribute(string title) { Title = title; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class FoldoutGroupAttribute : Attribute
    {
        public string GroupName;
        public FoldoutGroupAttribute(string groupName) { GroupName = groupName; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ToggleGroupAttribute : Attribute
    {
        public string ToggleMemberName;
        public ToggleGroupAttribute(string toggleMemberName) { ToggleMemberName = toggleMemberName; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FilePathAttribute : Attribute
    {
        public string ParentFolder;
        public string Extensions;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class InfoBoxAttribute : Attribute
    {
        public string Message;
        public InfoMessageType InfoMessageType;

        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info)
        {
            Message = message;
            InfoMessageType = infoMessageType;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonSizes ButtonSize;
        public ButtonAttribute() { ButtonSize = ButtonSizes.Small; }
        public ButtonAttribute(ButtonSizes size) { ButtonSize = size; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequiredAttribute : Attribute
    {
        public string ErrorMessage;
        public RequiredAttribute() { }
        public RequiredAttribute(string errorMessage) { ErrorMessage = errorMessage; }
    }
}
