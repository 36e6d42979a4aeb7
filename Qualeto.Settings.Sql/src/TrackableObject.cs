/*
 * Stores property values by caller member name, each with a modified flag, so derived classes can
 * back their properties with Get and Set calls and learn whether anything has changed since
 * loading. Set decides whether a write counts as a change, and IsModified reads or resets the
 * flags of all entries at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using ServiceStack;
using ServiceStack.DataAnnotations;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// TrackableObject
    /// </summary>
    public abstract class TrackableObject
    {
        /// <summary>
        /// PropertyValue
        /// </summary>
        private class PropertyValue
        {
            public PropertyValue(object value, bool isModified)
            {
                IsModified = isModified;
                Value = value;
            }

            public bool IsModified { get; set; }

            public object Value { get; }
        }

        /// <summary>
        /// _properies
        /// </summary>
        private readonly Dictionary<string, PropertyValue> _properties;

        /// <summary>
        /// IsModified
        /// </summary>
        [Ignore]
        [IgnoreDataMember]
        public virtual bool IsModified
        {
            // True if any entry is flagged; false when no property has been set yet.
            get { return _properties.Values.Any(v => v.IsModified); }

            // Assigning writes the same flag to every stored entry, such as false once values are
            // saved.
            set { _properties.Keys.Each(k => _properties[k].IsModified = value); }
        }

        /// <summary>
        /// Get 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected virtual T Get<T>([CallerMemberName] string propertyName = "")
        {
            if (!_properties.TryGetValue(propertyName, out var pval)) return default(T);
            // A property never set, or set to null, comes back as default(T).
            return pval?.Value == null ? default(T) : (T) pval.Value;
        }

        /// <summary>
        /// Set
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <param name="isModified"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected virtual bool Set<T>(T value, bool isModified = false, [CallerMemberName] string propertyName = "")
        {
            var has = _properties.TryGetValue(propertyName, out var pval);
            // An unflagged write of the current value returns false and leaves the entry and its
            // flag unchanged.
            if (!isModified && has && EqualityComparer<T>.Default.Equals((T) pval.Value, value)) return false;

            // A first write is unmodified unless isModified is passed; any later change is
            // flagged. Example: Set(5) then Set(6) makes IsModified true, and Set(6) again returns
            // false.
            _properties[propertyName] = new PropertyValue(value, isModified || has);
            return true;
        }

        protected TrackableObject()
        {
            _properties = new Dictionary<string, PropertyValue>();
        }
    }
}
