// Stand-in for ServiceStack.OrmLite (not served by the package registry here), written on MySqlConnector.
// The mapping attributes: [Alias] names the table (on a class) or the column (on a property); [Ignore] leaves a property out.
using System;

namespace ServiceStack.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}
