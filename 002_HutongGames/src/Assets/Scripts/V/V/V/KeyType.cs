/*
 * Value kinds for a key; None is 0, the default.
 */
using System;

namespace Assets.Scripts.V.V.V
{
	public enum KeyType
    {
        None,
        Int,
        String,
        Bool,
        Float
    }
}
