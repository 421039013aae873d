/*
 * An attribute that attaches a string resource key to a field such as an enum member; it targets
 * fields only and is not inherited.
 */
using System;

namespace Interfaces
{
    [AttributeUsage(AttributeTargets.Field, Inherited=false)]
    public class ResourceKeyAttribute : Attribute
    {
        public ResourceKeyAttribute(string resourceKey)
        {
            this.ResourceKey = resourceKey;
        }

        public string ResourceKey { get; }
    }
}
