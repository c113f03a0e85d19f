using System;
using Microsoft.Practices.CompositeUI.Commands;

namespace FTM.Shared
{
    /// <summary>
    /// A command handler that navigates to a workspace; <see cref="ResourceType"/> names the resources
    /// (texts, images) of the workspace it leads to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class NavigationHandlerAttribute : CommandHandlerAttribute
    {
        /// <summary>Handles <paramref name="commandName"/>; the target's resources are in <paramref name="resourceType"/>.</summary>
        public NavigationHandlerAttribute(string commandName, Type resourceType)
            : base(commandName)
        {
            ResourceType = resourceType;
        }

        /// <summary>The resource class of the workspace navigated to.</summary>
        public Type ResourceType { get; }
    }
}
