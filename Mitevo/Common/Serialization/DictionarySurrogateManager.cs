/*
 * Hands out surrogate providers only for closed Dictionary<,> types and caches one provider per
 * type. On write, the provider turns the dictionary into an array of KeyValue. On read, it creates
 * an empty dictionary and then fills it from that array, so two calls are needed in that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mitevo.Common.Data;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Formats a Dictionary&lt;K,V&gt; as an array of KeyValue&lt;K,V&gt;, whatever the runtime's
	/// private dictionary fields are.
	/// </summary>
	public class DictionarySurrogateManager : ISurrogateManager
	{
		private readonly Dictionary<Type, ISurrogateProvider> m_providers = new Dictionary<Type, ISurrogateProvider>();

		public ISurrogateProvider GetSurrogateProvider(Type type)
		{
			// Subclasses of Dictionary and other generic types get no provider.
			if (type == null || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Dictionary<,>)) return null;
			lock (m_providers)
			{
				ISurrogateProvider provider;
				if (!m_providers.TryGetValue(type, out provider))
				{
					provider = new DictionarySurrogateProvider(type);
					m_providers[type] = provider;
				}
				return provider;
			}
		}

		class DictionarySurrogateProvider : IEarlySurrogateProvider
		{
			private readonly Type m_dictionaryType;
			private readonly Type m_keyValueType;

			public DictionarySurrogateProvider(Type dictionaryType)
			{
				m_dictionaryType = dictionaryType;
				// Example: Dictionary<string,int> gives KeyValue<string,int>, so the surrogate is
				// KeyValue<string,int>[].
				m_keyValueType = typeof(KeyValue<,>).MakeGenericType(dictionaryType.GetGenericArguments());
			}

			public Type GetSurrogateType()
			{
				return m_keyValueType.MakeArrayType();
			}

			public object GetSurrogate(object realObject)
			{
				var dictionary = (IDictionary)realObject;
				var result = Array.CreateInstance(m_keyValueType, dictionary.Count);
				int i = 0;
				foreach (DictionaryEntry entry in dictionary)
				{
					// KeyValue needs a (key, value) constructor; array order follows the
					// dictionary's enumeration order.
					result.SetValue(Activator.CreateInstance(m_keyValueType, entry.Key, entry.Value), i++);
				}
				return result;
			}

			public object CreateEmptyObject()
			{
				// The new dictionary uses the default comparer, so a custom comparer does not
				// survive the round trip.
				return Activator.CreateInstance(m_dictionaryType);
			}

			public void InitializeObject(object realObject, object surrogateObject)
			{
				foreach (IKeyValue item in (IEnumerable)surrogateObject)
				{
					((IDictionary)realObject).Add(item.Key, item.Value);
				}
			}
		}
	}
}
