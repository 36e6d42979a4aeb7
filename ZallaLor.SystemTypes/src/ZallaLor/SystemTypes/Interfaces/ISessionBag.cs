namespace ZallaLor.SystemTypes.Interfaces
{
    using System;
    using ZallaLor.SystemTypes.Enums;

    /// <summary>
    /// Represents the ISessionBag interface.
    /// </summary>
    public interface ISessionBag : IDisposable
    {
        /// <summary>
        /// Represents the Add method.
        /// </summary>
        /// <param name="bagId">The BagId.</param>
        /// <param name="value">The Session Object value.</param>
        void Add(SessionBagId bagId, object value);

        /// <summary>
        /// Represents the Get method.
        /// </summary>
        /// <param name="bagId">The BagId.</param>
        /// <returns>Gets the session bag value by Session Id.</returns>
        object Get(SessionBagId bagId);

        /// <summary>
        /// Represents the Remove method.
        /// </summary>
        /// <param name="bagId">The BagId.</param>
        void Remove(SessionBagId bagId);

        /// <summary>
        /// Represets the Contains method.
        /// </summary>
        /// <param name="bagId">The BagId.</param>
        /// <returns>If bag Id exist in the session bag.</returns>
        bool Contains(SessionBagId bagId);
    }
}
