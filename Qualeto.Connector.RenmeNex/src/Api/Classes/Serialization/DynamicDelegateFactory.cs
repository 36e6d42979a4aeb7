using System;
using System.Reflection.Emit;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Serialization
{
    /// <summary>
    /// Creates delegates of a given type from a dynamic method,
    /// bound to the supplied target object.
    /// </summary>
    internal sealed class DynamicDelegateFactory
    {
        private DynamicMethod _method;
        private Type _delegateType;

        /// <summary>
        /// Creates a delegate for the dynamic method bound to the
        /// specified object.
        /// </summary>
        /// <param name="obj">The object the delegate is bound to.</param>
        /// <returns>The created delegate.</returns>
        public Delegate CreateDelegate(object obj)
        {
            return _method.CreateDelegate(_delegateType, obj);
        }
    }
}
