using System;
using System.Collections.Generic;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Gives the provider registered for a base type to that type and every type derived from it;
	/// the first registration that matches wins.
	/// </summary>
	public class BaseTypeSurrogateManager : ISurrogateManager
	{
		private readonly List<KeyValuePair<Type, ISurrogateProvider>> m_providers = new List<KeyValuePair<Type, ISurrogateProvider>>();

		public void RegisterSurrogateProvider(Type baseType, ISurrogateProvider provider)
		{
			m_providers.Add(new KeyValuePair<Type, ISurrogateProvider>(baseType, provider));
		}

		public ISurrogateProvider GetSurrogateProvider(Type type)
		{
			if (type == null) return null;
			foreach (var pair in m_providers)
			{
				if (pair.Key.IsAssignableFrom(type)) return pair.Value;
			}
			return null;
		}
	}
}
