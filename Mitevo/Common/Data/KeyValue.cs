using System;

namespace Mitevo.Common.Data
{
	/// <summary>
	/// A mutable key/value pair that also exposes both parts untyped through IKeyValue.
	/// </summary>
	[Serializable]
	public class KeyValue<TKey, TValue> : IKeyValue
	{
		object IKeyValue.Key { get { return Key; } }

		object IKeyValue.Value { get { return Value; } }

		public TKey Key { get; set; }

		public TValue Value { get; set; }

		public KeyValue()
		{ }

		public KeyValue(TKey key, TValue value)
		{
			Key = key;
			Value = value;
		}

	}
}
