/*
 * Lists the token kinds a reader reports, plus an internal set of parser tokens.
 */
using System;


namespace LitJson
{
    public enum JsonToken {
        None,
        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Int,
        Long,
        Single,
        Double,
        String,
        Boolean,
        Null
    }

    internal enum ParserToken {
        /// <summary>
        /// Starts at 65536, one past the largest char value, so no token equals a character code
        /// held as an int.
        /// </summary>
        None = 65536,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,

        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,

        End,
        Epsilon
    }
}
