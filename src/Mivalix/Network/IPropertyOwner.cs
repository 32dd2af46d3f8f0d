/*
 * Byte-keyed property access: set a value, get one with a fallback default, and sync values.
 */
using UnityEngine;

namespace Mivalix.Network
{
    public interface IPropertyOwner
    {
        void Set(byte property, object value);

        object Get(byte property, object defaultValue = null);

        void Sync(byte property, object value);
    }
}
