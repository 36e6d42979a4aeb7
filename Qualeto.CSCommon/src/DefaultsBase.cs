/*
 * SetProperty calls the setter only when the nullable value has no value.
 */
using System;

namespace Qualeto.CSCommon
{
    public class DefaultsBase
    {
        public static void SetProperty<T>(T? value, Action set) where T : struct
        {
            if (!value.HasValue)
            {
                set();
            }
        }
    }
}
