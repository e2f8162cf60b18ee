using System;
using System.Collections.Generic;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Hands closed generic types to the manager registered for their generic type definition.
	/// </summary>
	public class GenericSurrogateManager : ISurrogateManager
	{
		private readonly Dictionary<Type, ISurrogateManager> m_managers = new Dictionary<Type, ISurrogateManager>();

		public void RegisterSurrogateManager(Type genericTypeDefinition, ISurrogateManager manager)
		{
			m_managers[genericTypeDefinition] = manager;
		}

		public ISurrogateProvider GetSurrogateProvider(Type type)
		{
			ISurrogateManager manager;
			if (type != null && type.IsGenericType && m_managers.TryGetValue(type.GetGenericTypeDefinition(), out manager))
			{
				return manager.GetSurrogateProvider(type);
			}
			return null;
		}
	}
}
