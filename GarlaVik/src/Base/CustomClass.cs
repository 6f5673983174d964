/*
 * Presents a list of CustomProperty records to a PropertyGrid as if they were the members of one
 * object. Because CustomClass implements ICustomTypeDescriptor, the grid asks it for properties,
 * and it answers with one CustomPropertyDescriptor per visible entry. That descriptor reads and
 * writes the entry's Value field directly, so edits in the grid land in the CustomProperty objects
 * the callers hold. Everything except properties is left to TypeDescriptor's default handling.
 */
namespace BxServiceLib.Base
{
    using System;
    using System.Collections;
    using System.ComponentModel;

    /// <summary>
    /// A list of properties that a PropertyGrid shows as if they were the members of one object.
    /// </summary>
    public class CustomClass : CollectionBase, ICustomTypeDescriptor
    {
        public void Add(CustomProperty property)
        {
            List.Add(property);
        }

        public CustomProperty this[int index]
        {
            get { return (CustomProperty)List[index]; }
        }

        /// <summary>
        /// The attribute filter is ignored: every visible entry is returned in insertion order,
        /// whatever the grid asks for. Hidden entries stay in the list and keep their values.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var descriptors = new PropertyDescriptorCollection(null);
            foreach (CustomProperty property in List)
            {
                if (property.Visible)
                    descriptors.Add(new CustomPropertyDescriptor(property));
            }
            return descriptors;
        }

        public PropertyDescriptorCollection GetProperties() { return GetProperties(null); }
        public AttributeCollection GetAttributes() { return TypeDescriptor.GetAttributes(this, true); }
        public string GetClassName() { return TypeDescriptor.GetClassName(this, true); }
        public string GetComponentName() { return TypeDescriptor.GetComponentName(this, true); }
        public TypeConverter GetConverter() { return TypeDescriptor.GetConverter(this, true); }
        public EventDescriptor GetDefaultEvent() { return TypeDescriptor.GetDefaultEvent(this, true); }
        public PropertyDescriptor GetDefaultProperty() { return null; }
        public object GetEditor(Type editorBaseType) { return TypeDescriptor.GetEditor(this, editorBaseType, true); }
        public EventDescriptorCollection GetEvents(Attribute[] attributes) { return TypeDescriptor.GetEvents(this, attributes, true); }
        public EventDescriptorCollection GetEvents() { return TypeDescriptor.GetEvents(this, true); }
        /// <summary>
        /// Returns the list itself as owner, so the grid hands the CustomClass back as the
        /// component; the descriptors never look at it.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) { return this; }

        private class CustomPropertyDescriptor : PropertyDescriptor
        {
            private CustomProperty myProperty;

            /// <summary>
            /// No attributes are passed to the base, so category, description, display name and
            /// read-only state come only from the overrides below.
            /// </summary>
            public CustomPropertyDescriptor(CustomProperty property)
                : base(property.Name, null)
            {
                myProperty = property;
            }

            public override string Category { get { return myProperty.Category; } }
            public override string Description { get { return myProperty.Description; } }
            public override string DisplayName { get { return myProperty.DisplayName ?? myProperty.Name; } }
            public override Type ComponentType { get { return typeof(CustomClass); } }
            public override bool IsReadOnly { get { return myProperty.ReadOnly; } }
            public override Type PropertyType { get { return myProperty.Type; } }
            /// <summary>
            /// With reset disabled and nothing marked for serialization, the grid offers no Reset
            /// and shows every value in regular, not bold, font.
            /// </summary>
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return myProperty.Value; }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { myProperty.Value = value; }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }

    /// <summary>
    /// One property of a CustomClass.
    /// </summary>
    public class CustomProperty
    {
        public string Category;
        public string Name;
        public string Description;
        public object Value;
        public Type Type;
        public bool ReadOnly;
        public bool Visible;
        public string DisplayName;

        /// <summary>
        /// Stores the arguments unchecked; an empty or null name only fails when GetProperties
        /// builds its descriptor, whose base constructor rejects it.
        /// </summary>
        public CustomProperty(string category, string name, string description, object value, Type type, bool readOnly, bool visible, string displayName)
        {
            Category = category;
            Name = name;
            Description = description;
            Value = value;
            Type = type;
            ReadOnly = readOnly;
            Visible = visible;
            DisplayName = displayName;
        }
    }
}
