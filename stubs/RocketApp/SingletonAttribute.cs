// Stand-in for the maker's RocketApp framework: marks a class that the start registers as a singleton.
using System;

namespace RocketApp.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SingletonAttribute : Attribute
    {
    }
}
