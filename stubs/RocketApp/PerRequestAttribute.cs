// Stand-in for the maker's RocketApp framework: marks a class that the start registers per request,
// under the given key (null for none).
using System;

namespace RocketApp.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class PerRequestAttribute : Attribute
    {
        public PerRequestAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }
}
