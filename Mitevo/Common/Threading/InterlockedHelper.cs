using System;
using System.Threading;
using Mitevo.Common.Diagnostics;

namespace Mitevo.Common.Threading
{
    public static class InterlockedHelper
    {
        private static void Dispose(object obj)
        {
            var dr = obj as IDisposable;
            if (dr == null)
            {
                ApplicationLog.LogUserError("Object is not an IDisposable");
                return;
            }

            dr.Dispose();
        }

        /// <summary>
        /// Replaces a shared reference atomically and finalises whatever it displaced; the default
        /// finalisation disposes it.
        /// </summary>
        public static void SetAndClean<T>(ref T location, T newObject) where T:class
        {
            SetAndClean(() => false, ref location, newObject);
        }

        public static void SetAndClean<T>(ref T location, T newObject, Action<T> finalization) where T : class
        {
            SetAndClean(() => false, ref location, newObject, finalization);
        }

        public static void SetAndClean<T>(Func<bool> disposed, ref T location, T newObject) where T : class
        {
            SetAndClean(disposed, ref location, newObject, Dispose);
        }

        public static void SetAndClean<T>(Func<bool> disposed, ref T location, T newObject, Action<T> finalization)
            where T : class
        {
            if (disposed == null)
            {
                throw new ArgumentNullException("disposed");
            }

            // If the owner is already disposed the new object is finalised and null is stored
            // instead.
            if (newObject != null && disposed() && finalization != null)
            {
                finalization(newObject);

                newObject = default(T);
            }

            var result = Interlocked.Exchange(ref location, newObject);

            // Only a displaced, non-null object different from the one stored is finalised, so an
            // object is not finalised while still stored.
            if (!ReferenceEquals(result, newObject) && result != null && finalization != null)
            {
                finalization(result);
            }

            // Covers disposal that happens during the exchange: the object just stored is swapped
            // out again and finalised.
            if(newObject != null && disposed())
            {
                SetAndClean(disposed, ref location, default(T), finalization);
            }
        }
    }
}
