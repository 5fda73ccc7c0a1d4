/*
 * Marks a property with one string tag, kept in a read-only field set by the constructor.
 */
using System;

namespace Common.Support.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyTagAttribute
        : Attribute
    {
        public readonly string Tag;

        public PropertyTagAttribute(string tag)
        {
            Tag = tag;
        }
    }
}
