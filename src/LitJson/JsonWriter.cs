/*
 * Defines internal writer context states and the public set of JSON value kinds, beginning with
 * None.
 */
using System;


namespace LitJson
{
    internal enum Condition {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    public enum JsonType {
        None,
	
        Object,
        Array,
        String,
        Int,
        Long,
        Single,
        Double,
        Boolean
    }
}
