using System;
using System.Collections.Generic;
using System.Reflection;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Serialization
{
    /// <summary>
    /// Caches activation delegates by type handle.  Every few hundred
    /// additions a share of the entries is marked, and marked entries
    /// that were not used until the next trim are removed again.
    /// </summary>
    sealed class CacheManager
    {
        private int cacheRequests;
        private Dictionary<int, CacheEntry> typeCells;
        private List<CacheEntry> candidateTypeCells;

        public CacheManager()
        {
            typeCells = new Dictionary<int, CacheEntry>();
        }

        /// <summary>
        /// Gets the cached activation delegate for the specified type handle,
        /// or null if none has been cached.
        /// </summary>
        /// <param name="typeHandle">The type handle referring to the object whose
        /// constructor is cached.</param>
        /// <param name="activationMethod">The activation method (constructor)
        /// for the type handle.</param>
        /// <returns>The cached activation delegate, or null.</returns>
        public df GetActivationFuncFor(int typeHandle, MethodBase activationMethod)
        {
            if (typeCells.TryGetValue(typeHandle, out var cell) == false)
                return null;

            if (cell.ActivationMethod != null)
            {
                ++cell.TypeHits;
                return cell.ActivationMethod;
            }

            if (cell.HasActivationMethods == false)
                return null;

            if (cell.ActivationMethods.TryGetValue(activationMethod.DeclaringType, out var activation) == false)
                return null;

            ++cell.TypeHits;
            return activation;
        }

        /// <summary>
        /// Stores the activation delegate for the specified type handle.
        /// </summary>
        /// <param name="typeHandle">The type handle representing the
        /// object that will have its constructor cached.</param>
        /// <param name="activationMethod">The activation method (constructor)
        /// for the type handle.</param>
        /// <param name="activationFunc">The activation delegate to cache.</param>
        public void SetActivationFuncFor(int typeHandle, MethodBase activationMethod, df activationFunc)
        {
            if (++cacheRequests > 500)
            {
                cacheRequests = 0;
                TrimTypeCells();
            }

            if (typeCells.TryGetValue(typeHandle, out var cell) == false)
            {
                cell = new CacheEntry(typeHandle);
                typeCells.Add(typeHandle, cell);
            }

            if (activationFunc.ayv)
            {
                cell.HasActivationMethods = true;

                if (cell.ActivationMethods == null)
                    cell.ActivationMethods = new Dictionary<Type, df>();

                cell.ActivationMethods.Add(activationMethod.DeclaringType, activationFunc);
            }
            else
            {
                cell.ActivationMethod = activationFunc;
            }
        }

        private void TrimTypeCells()
        {
            int count = typeCells.Count;

            if (candidateTypeCells != null)
            {
                foreach (var ce in candidateTypeCells)
                {
                    if (ce.TypeHits == ce.MarkedHits)
                    {
                        typeCells.Remove(ce.TypeHandle);
                    }
                    else
                    {
                        ++ce.Generations;
                        ce.MarkedHits = 0;
                    }
                }
            }

            int capacity = Convert.ToInt32(count * 20d / 100d);
            if (capacity > 1000)
                capacity = 1000;

            candidateTypeCells = new List<CacheEntry>(capacity);

            foreach (var ce in typeCells.Values)
            {
                if (candidateTypeCells.Count >= capacity)
                    break;

                if (ce.Generations > 3)
                    continue;

                if (ce.MarkedHits == 0)
                {
                    ce.MarkedHits = ce.TypeHits;
                    candidateTypeCells.Add(ce);
                }
            }
        }

        sealed class CacheEntry
        {
            public int TypeHandle;
            public long TypeHits;
            public long MarkedHits;
            public long Generations;
            public df ActivationMethod;
            public bool HasActivationMethods;
            public Dictionary<Type, df> ActivationMethods;

            public CacheEntry(int typeHandle)
            {
                TypeHandle = typeHandle;
            }
        }
    }
}
