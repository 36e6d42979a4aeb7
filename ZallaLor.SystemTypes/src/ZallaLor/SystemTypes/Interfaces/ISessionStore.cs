namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the ISessionStore interface.
    /// </summary>
    public interface ISessionStore
    {
        /// <summary>
        /// Gets the Lock.
        /// </summary>
        object Lock 
        { 
            // Object callers synchronise on to make a sequence of store calls atomic, such as a
            // find followed by a create.
            get; 
        }

        /// <summary>
        /// Represents the CreateSessionBag method.
        /// </summary>
        /// <param name="sessionId">The SessionId.</param>
        /// <returns>Returns the new session bag by Id.</returns>
        ISessionBag CreateSessionBag(string sessionId);

        /// <summary>
        /// Represents the GetSessionBag method.
        /// </summary>
        /// <param name="sessionId">The SessionId.</param>
        /// <returns>Returns the session bag by Id.</returns>
        ISessionBag GetSessionBag(string sessionId);

        /// <summary>
        /// Represents the FindSessionBag method.
        /// </summary>
        /// <param name="sessionId">The sessionId.</param>
        /// <returns>Returns the SessionBag by sessionId.</returns>
        ISessionBag FindSessionBag(string sessionId);

        /// <summary>
        /// Represents the RemoveSessionBag method.
        /// </summary>
        /// <param name="sessionId">The SessionId.</param>
        /// <returns>If session id exist in the session store returns true otherwise false.</returns>
        bool RemoveSessionBag(string sessionId);

        /// <summary>
        /// Gets the Count property.
        /// </summary>
        int Count 
        { 
            // Number of session bags currently held. Under concurrent use the value can change
            // straight after it is read unless the Lock is held.
            get; 
        }
    }
}
