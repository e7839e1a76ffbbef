/*
 * Declares delegate types that write an object through a JsonWriter, convert an input value to
 * another type, or create a wrapper.
 */
using UnityEngine;



namespace LitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer); 
    internal delegate void ExporterFunc(object obj, JsonWriter writer);    

    public delegate TValue ImporterFunc<TJson,TValue>(TJson input);
    internal delegate object ImporterFunc(object input);

    public delegate IJsonWrapper WrapperFactory ();
}
