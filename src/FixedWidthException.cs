/*
 * Declares two exception types, each with the usual three constructors that pass an optional
 * message and inner exception on to Exception.
 */
using System;

namespace SimpleFixedWidthParser
{
    public class FixedWidthException : Exception
    {
        public FixedWidthException()
        {
        }

        public FixedWidthException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception is kept as InnerException.
        /// </summary>
        public FixedWidthException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Derives straight from Exception, so catching FixedWidthException does not catch this type.
    /// </summary>
    public class FixedWidthNonConformingRecordException : Exception
    {
        public FixedWidthNonConformingRecordException()
        {
        }

        public FixedWidthNonConformingRecordException(string message) : base(message)
        {
        }

        public FixedWidthNonConformingRecordException(string message, Exception inner) : base(message, inner)
        {
        }
    }

}
