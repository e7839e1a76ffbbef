/*
 * Declares what a JSON value holder must offer: list, dictionary and ordered dictionary access in
 * one object, tests and typed getters and setters for each value kind, and serialisation either to
 * a string or through a JsonWriter.
 */
namespace LitJson
{
	using System.Collections;
	using System.Collections.Specialized;

	public interface IJsonWrapper : IList, ICollection, IDictionary, IEnumerable, IOrderedDictionary
	{
		bool IsArray { get; }
		bool IsBoolean { get; }
		bool IsDouble { get; }
		bool IsInt { get; }
		bool IsLong { get; }
		bool IsObject { get; }
		bool IsString { get; }
		bool IsSingle { get; }
		
		bool GetBoolean ();
		double GetDouble ();
		JsonType GetJsonType ();
		int GetInt ();	
		long GetLong ();
		string GetString ();
		float GetSingle ();
		
		void SetBoolean (bool val);
		void SetDouble (double val);
		void SetJsonType (JsonType type);
		void SetInt (int val);
		void SetLong (long val);
		void SetString (string val);
		void SetSingle (float val);

		string ToJson ();
		void ToJson (JsonWriter writer);
	}
}
