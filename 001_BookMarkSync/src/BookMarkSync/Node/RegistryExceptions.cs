/*
 * Empty exceptions for a missing registry key, missing value, or unsupported type.
 */
using System;

namespace BookMarkSync.Node
{
    public class ExceptionKeyNotFound : Exception
    {
    }

    public class ExceptionValueNotFound : Exception
    {
    }

    public class ExceptionInvalidKeyType : Exception
    {
    }
}
