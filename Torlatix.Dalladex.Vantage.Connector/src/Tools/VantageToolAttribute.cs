using System;

namespace Torlatix.Dalladex.Vantage.Connector.Tools
{
    /// <summary>
    /// Specifies Vantage tool.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class VantageToolAttribute : Attribute
    {
        /// <summary>
        /// Gets indication that skill name is required.
        /// </summary>
        public bool SkillNameRequired { get; }

        public bool IsDeployable { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="VantageToolAttribute"/> class.
        /// </summary>
        /// <param name="skillNameRequired">Skill name required</param>
        public VantageToolAttribute(bool skillNameRequired = false, bool isDeployable = true)
        {
            // Inherited is true, so tools derived from a marked class keep its skill-name
            // requirement.
            SkillNameRequired = skillNameRequired;
            IsDeployable = isDeployable;
        }
    }
}
