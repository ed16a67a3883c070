// Stand-in for NodeCanvas's task attributes (old layout in NodeCanvas, newer layout in ParadoxNotion.Design): they keep their values.
using System;

namespace NodeCanvas
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public string category;

        public CategoryAttribute(string category)
        {
            this.category = category;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NameAttribute : Attribute
    {
        public string name;

        public NameAttribute(string name)
        {
            this.name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public string description;

        public DescriptionAttribute(string description)
        {
            this.description = description;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class IconAttribute : Attribute
    {
        public string iconName;

        public IconAttribute(string iconName)
        {
            this.iconName = iconName;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RequiredFieldAttribute : Attribute
    {
    }

    /// <summary>
    /// The component type that a task works on: the task's agent becomes that component of the
    /// agent's object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class AgentTypeAttribute : Attribute
    {
        public Type type;

        public AgentTypeAttribute(Type type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// The events (method names) that a task receives from its graph's SendEvent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class EventListenerAttribute : Attribute
    {
        public string[] messages;

        public EventListenerAttribute(params string[] messages)
        {
            this.messages = messages;
        }
    }
}

namespace ParadoxNotion.Design
{
    public class CategoryAttribute : NodeCanvas.CategoryAttribute
    {
        public CategoryAttribute(string category) : base(category)
        {
        }
    }

    public class NameAttribute : NodeCanvas.NameAttribute
    {
        public NameAttribute(string name) : base(name)
        {
        }
    }

    public class AgentTypeAttribute : NodeCanvas.AgentTypeAttribute
    {
        public AgentTypeAttribute(Type type) : base(type)
        {
        }
    }
}
