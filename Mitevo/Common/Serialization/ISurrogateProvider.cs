using System;

namespace Mitevo.Common.Serialization
{
	/// <summary>
	/// Formats an object through another object (the surrogate) of GetSurrogateType().
	/// </summary>
	public interface ISurrogateProvider
	{
		Type GetSurrogateType();

		object GetSurrogate(object realObject);
	}

	/// <summary>
	/// Makes the real object from the surrogate once the surrogate is read.
	/// </summary>
	public interface ILateSurrogateProvider : ISurrogateProvider
	{
		object CreateRealObject(object surrogateObject);
	}

	/// <summary>
	/// Makes an empty real object before the surrogate is read (so references to it can be kept)
	/// and fills it from the surrogate afterwards.
	/// </summary>
	public interface IEarlySurrogateProvider : ISurrogateProvider
	{
		object CreateEmptyObject();

		void InitializeObject(object realObject, object surrogateObject);
	}

	/// <summary>
	/// Gives the surrogate provider for a type, or null when it has none.
	/// </summary>
	public interface ISurrogateManager
	{
		ISurrogateProvider GetSurrogateProvider(Type type);
	}
}
