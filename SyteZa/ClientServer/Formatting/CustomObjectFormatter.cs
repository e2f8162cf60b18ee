/*
 * Converts object arrays to and from a bracketed text form, and can move byte arrays into a
 * separate binary container. AppendObjectsBlock writes a main array "[...]" in which every
 * non-string reference-type value appears as "ref:N". It first walks the object graph with a null
 * StringBuilder to assign ids and collect flags, then appends one block per id. Unformat splits a
 * block into the main array and the reference blocks and parses each "ref:N" on demand. Objects
 * are cached before their contents are read, so cycles resolve to one instance. Strings are
 * escaped, so bracket scanning never has to inspect their content.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Mitevo.Common.Diagnostics;
using SyteZa.Common.Exceptions;
using Mitevo.Common.Reflection;
using Mitevo.Common.Serialization;

namespace SyteZa.ClientServer.Formatting
{
	/// <summary>
	/// Writing and reading share the token constants below, so any change to how a token is written
	/// in the Format methods must be mirrored in GetElementType and the Unformat methods.
	/// </summary>
	public abstract class CustomObjectFormatter : ObjectFormatter
	{
		#region Nested members

		/// <summary>
		/// Assigns ids to objects by reference identity while formatting. Ids come from
		/// indexCounter in the same order entries are appended to the list, so an id equals its
		/// list position and GetObject(i) and GetFormatInfo(i) can be indexed by id. Lookup is a
		/// linear scan with ReferenceEquals, so two equal but distinct objects get separate ids.
		/// </summary>
		private class ReferenceManager
		{
			/// <summary>
			/// Per-object state kept across both formatting passes: the surrogate is computed once
			/// and reused, and FormatInfo collects flags from every place that references the
			/// object.
			/// </summary>
			public class FormattedObject
			{
				public FormattedObject(int referenceId, object obj)
				{
					if (obj == null) throw new ArgumentNullException("obj");

					ReferenceId = referenceId;
					Object = obj;
				}

				#region Properties

				public int ReferenceId { get; private set; }

				public object Object { get; private set; }

				public object Surrogate { get; set; }

				public ObjectFormatInfo FormatInfo { get; set; }

				#endregion
			}

			#region Fields

			readonly IList<FormattedObject> objects = new List<FormattedObject>();
			int indexCounter;
			#endregion

			#region Public methods

			public int Count { [DebuggerStepThrough] get { return objects.Count; } }

			[DebuggerStepThrough]
			public object GetObject(int index)
			{
				return objects[index].Object;
			}

			[DebuggerStepThrough]
			public ObjectFormatInfo GetFormatInfo(int index)
			{
				return objects[index].FormatInfo;
			}

			/// <summary>
			/// Returns the existing entry for obj or creates one with the next id, so repeated
			/// calls for one instance share an id; for example, the first object seen gets 0 and
			/// every later sighting reuses 0.
			/// </summary>
			public FormattedObject GetObjectInfo(object obj)
			{
				IList<FormattedObject> objectList;
				var member = GetObject(obj, out objectList);
				if (member == null)
				{
					member = new FormattedObject(indexCounter++, obj);
					AddObject(member, objectList);
				}
				return member;
			}

			#endregion

			#region Private methods

			/// <summary>
			/// Throws for null, so only non-null objects are ever registered.
			/// </summary>
			FormattedObject GetObject(object obj, out IList<FormattedObject> objects)
			{
				if (obj == null) throw new ArgumentNullException("obj");

				objects = this.objects;
				foreach (var member in objects)
				{
					if (ReferenceEquals(member.Object, obj))
						return member;
				}

				return null;
			}

			void AddObject(FormattedObject formattedObject, IList<FormattedObject> objects)
			{
				objects.Add(formattedObject);
			}

			#endregion
		}

		/// <summary>
		/// A pending assignment: the setter and the object it belongs to, kept until a
		/// late-surrogate object exists and can be stored there.
		/// </summary>
		class PostponedReference
		{
			public PostponedReference(IValueSetter valueSetter, Object referencingObject)
			{
				ValueSetter = valueSetter;
				ReferencingObject = referencingObject;
			}

			public IValueSetter ValueSetter { get; private set; }

			public object ReferencingObject { get; private set; }
		}

		/// <summary>
		/// Placeholder held in the references array while a late surrogate provider's real object
		/// does not exist yet. SetElementValue and SetArrayValue register setters on it instead of
		/// storing it, and UnformatSurrogateObject replays them in insertion order once the real
		/// object is created.
		/// </summary>
		class PostponedObject
		{
			#region Fields

			readonly LinkedList<PostponedReference> references = new LinkedList<PostponedReference>();
			#endregion
			#region Public methods

			public void AddReference(PostponedReference reference)
			{
				references.AddLast(reference);
			}

			public IEnumerable<PostponedReference> GetReferences()
			{
				return references;
			}

			#endregion
		}

		/// <summary>
		/// Setter for one array slot, so a postponed value can be written into an array element the
		/// same way an IDataElement writes a member.
		/// </summary>
		class ArrayCell : IValueSetter
		{
			#region Fields

			readonly Int32 index;
			#endregion
			#region Constructor

			public ArrayCell(Int32 index)
			{
				this.index = index;
			}
			#endregion
			#region Interface impementation

			public void SetValue(Object instance, Object value)
			{
				((Array)instance).SetValue(value, index);
			}

			#endregion
		}

		/// <summary>
		/// Turns the unescaped text of a simple value back into a typed value; the types
		/// IsSimpleType accepts are the ones FormatSimpleType writes as plain text.
		/// </summary>
		private static class StringParser
		{
			#region Constants

			/// <summary>
			/// Must match the literal format used in FormatSimpleType; milliseconds are the finest
			/// unit kept, so ticks below a millisecond are lost on a round trip.
			/// </summary>
			public const string DateTimeFormat = "yyyy/MM/dd HH:mm:ss.fff";
			#endregion

			#region Public methods

			public static bool IsSimpleType(Type type)
			{
				return type.IsPrimitive ||
					   type.IsEnum ||
					   type == typeof(DateTime) ||
					   type == typeof(String);
			}

			public static object Parse(string str, Type type)
			{
				// Enums are written as their Int32 value and read back the same way, so "3"
				// becomes the enum value 3 even when no member defines it.
				if (type.IsEnum)
					return Enum.ToObject(type, Int32.Parse(str));

				if (type == typeof(DateTime))
				{
					// A null string comes from the null marker, and the default DateTime is also
					// what the writer turns into that marker, so both map back to the default
					// value.
					if (str == null) return new DateTime();
					return DateTime.ParseExact(str, DateTimeFormat, DateTimeFormatInfo.InvariantInfo);
				}

				// For every other type the null marker yields null.
				if (str == null) return null;

				if (type == typeof(Int32))
					return Int32.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(Double))
					return Double.Parse(str, NumberFormatInfo.InvariantInfo);

				if (type == typeof(Decimal))
					return Decimal.Parse(str, NumberFormatInfo.InvariantInfo);

				if (type == typeof(String))
					return str;

				if (type == typeof(Char))
				{
					// A char is written as exactly one character, so any other length is rejected.
					if (str.Length != 1)
						throw new NotSupportedException("Cannot convert to char");
					return str[0];
				}

				if (type == typeof(Boolean))
					return Boolean.Parse(str);

				if (type == typeof(Single))
					return Single.Parse(str, NumberFormatInfo.InvariantInfo);

				if (type == typeof(Int16))
					return Int16.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(Byte))
					return Byte.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(Int64))
					return Int64.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(UInt32))
					return UInt32.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(UInt16))
					return UInt16.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(UInt64))
					return UInt64.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				if (type == typeof(SByte))
					return SByte.Parse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo);

				throw new NotSupportedException("Convert not supported");
			}

			#endregion
		}

		/// <summary>
		/// Element kind detected by GetElementType from the first characters at a position;
		/// Unformat dispatches on it.
		/// </summary>
		enum ElementType
		{
			Null = 0,
			Simple = 1,
			Reference = 2,
			Custom = 3,
			Dynamic = 4,
			Surrogate = 5,
			Array = 6,
			ByteArray = 7,
			BinaryData = 8
		}
		#endregion

		#region Constants

		/// <summary>
		/// Prefixes and markers of the text form; nextItemToken follows a ';' to separate blocks
		/// appended to the same builder. Since FormatString doubles every backslash, an element
		/// taken from string content never begins with these markers.
		/// </summary>
		const string referenceToken = "ref:";
		const string dynamicTypeToken = "type:";
		const string surrogateToken = "surrogate:";
		const string nullConst = "\\0";
		const string nextItemToken = "\\next:";
		const string emptyString = "\\e";
		const string binaryToken = "binary:";

		/// <summary>
		/// Consulted in registration order by GetSurrogateProvider; the first manager that returns
		/// a provider wins.
		/// </summary>
		readonly List<ISurrogateManager> surrogates = new List<ISurrogateManager>();
		/// <summary>
		/// When set, a failure while reading an element, or an unknown member name, is logged and
		/// skipped instead of thrown.
		/// </summary>
		readonly bool safeMode;

		#endregion

		#region Constructor

		/// <summary>
		/// Registration order matters: BaseTypeSurrogateManager is created first, so its Type and
		/// Exception providers are found before the GenericSurrogateManager with its
		/// Dictionary&lt;,&gt; manager.
		/// </summary>
		protected CustomObjectFormatter(bool safeMode)
		{
			this.safeMode = safeMode;
			// register surrogates
			GetSurrogateManager<BaseTypeSurrogateManager>().RegisterSurrogateProvider(typeof(Type), new TypeSurrogateProvider());
			GetSurrogateManager<BaseTypeSurrogateManager>().RegisterSurrogateProvider(typeof(Exception), new ExceptionSurrogateProvider());

			GetSurrogateManager<GenericSurrogateManager>().RegisterSurrogateManager(typeof(Dictionary<,>), new DictionarySurrogateManager());
		}
		#endregion

		#region Abstract methods

		/// <summary>
		/// Supplies the members written for a type, in the order they appear in the output.
		/// </summary>
		protected abstract IDataElement[] GetDataElements(Type type);

		/// <summary>
		/// Looks up one member by the name read from the text; a null result means the type has no
		/// such member.
		/// </summary>
		protected abstract IDataElement GetDataElement(Type type, string elementName);

		#endregion

		#region Public methods

		/// <summary>
		/// Returns the registered manager whose type is exactly T, creating and registering one on
		/// first request. A subclass of T is not matched, because the comparison uses GetType().
		/// </summary>
		public T GetSurrogateManager<T>() where T : ISurrogateManager, new()
		{
			foreach (var surrogate in this.surrogates)
			{
				if (surrogate.GetType() == typeof(T))
					return (T)surrogate;
			}
			var member = default(T) == null ? new T() : default(T);
			this.surrogates.Add(member);
			return member;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Decides which values are written as "ref:N" and stored once in a reference block: any
		/// non-null object that is neither a value type nor a string. Strings and boxed structs are
		/// written inline.
		/// </summary>
		static bool FormattedByReference(object obj)
		{
			return obj != null &&
				!obj.GetType().IsValueType &&
				obj.GetType() != typeof(string);
		}

		/// <summary>
		/// Returns null when no registered manager has a provider for the type.
		/// </summary>
		ISurrogateProvider GetSurrogateProvider(Type type)
		{
			foreach (var surrogate in this.surrogates)
			{
				ISurrogateProvider surrogateProvider;
				if ((surrogateProvider = surrogate.GetSurrogateProvider(type)) != null)
					return surrogateProvider;
			}

			return null;
		}

		/// <summary>
		/// The surrogate is fetched once per object and cached on its entry, so the resolution pass
		/// and the writing pass use the same surrogate instance. When the provider returns the
		/// object itself, the object's own members are written.
		/// </summary>
		void FormatUserType(object obj, ReferenceManager referenceManager, StringBuilder result, IBinaryDataContainer binaryData)
		{
			var formattedObject = referenceManager.GetObjectInfo(obj);
			object surrogateObj = formattedObject.Surrogate;
			if (surrogateObj == null)
			{
				var type = obj.GetType();
				var surrogateProvider = GetSurrogateProvider(type);
				if (surrogateProvider != null)
				{
					surrogateObj = surrogateProvider.GetSurrogate(obj);
					formattedObject.Surrogate = surrogateObj;
				}

			}

			if (surrogateObj != null && !ReferenceEquals(surrogateObj, obj))
			{
				// With a null builder, which is the resolution pass, the surrogate is still walked
				// so the objects it refers to get ids.
				if (result != null)
					result.Append(surrogateToken);
				FormatValue(surrogateObj, referenceManager, result, binaryData, ObjectFormatInfo.None);
				return;
			}

			FormatUserTypeCore(obj, result, binaryData, referenceManager);
		}

		/// <summary>
		/// Per-member flags: type info when the runtime type differs from the declared member type,
		/// and binary output only for byte[] members marked with FormatAsBinaryAttribute.
		/// </summary>
		static ObjectFormatInfo GetFormatInfo(object value, IDataElement dataElement)
		{
			var formatInfo = ObjectFormatInfo.None;
			if (NeedWriteTypeInfo(value, dataElement.Type))
				formatInfo |= ObjectFormatInfo.WriteTypeInfo;
			if (dataElement.Type == typeof(byte[]) && dataElement.GetCustomAttributes<FormatAsBinaryAttribute>().FirstOrDefault() != null)
				formatInfo |= ObjectFormatInfo.FormatAsBinary;
			return formatInfo;
		}

		/// <summary>
		/// Writes "(Name=value;Name=value)" in the order GetDataElements returns. Each value goes
		/// through Format, so reference-type members become "ref:N". With a null builder only the
		/// traversal happens.
		/// </summary>
		void FormatUserTypeCore(object obj, StringBuilder result, IBinaryDataContainer binaryData, ReferenceManager referenceManager)
		{
			var type = obj.GetType();
			IDataElement[] dataElements = GetDataElements(type);

			if (result != null)
				result.Append('(');
			bool first = true;
			foreach (var dataElement in dataElements)
			{
				var value = dataElement.GetValue(obj);

				if (result != null)
				{
					if (!first)
						result.Append(';');
					result.Append(dataElement.Name);
					result.Append('=');
				}

				Format(value, referenceManager, result, binaryData, GetFormatInfo(value, dataElement));


				first = false;
			}

			if (result != null)
				result.Append(')');
		}

		/// <summary>
		/// Checks only the range from startIndex up to, but not including, startIndex + length.
		/// </summary>
		static bool Contains(string stringObj, char symbol, int startIndex, int length)
		{
			for (int i = startIndex; i < startIndex + length; i++)
			{
				if (stringObj[i] == symbol)
					return true;
			}

			return false;
		}

		/// <summary>
		/// A match counts only when the whole subString fits inside the range, so searching a
		/// two-character token in a range of length 1 is always false.
		/// </summary>
		static bool Contains(string stringObj, string subString, int startIndex, int length)
		{
			for (int i = startIndex; i < startIndex + length; i++)
			{
				int j = 0;
				for (int m = i; j < subString.Length && m < startIndex + length; j++, m++)
				{
					if (subString[j] != stringObj[m])
						break;
				}
				if (j == subString.Length) return true;
			}
			return false;
		}

		/// <summary>
		/// Reverses FormatString for the given range. Text without a backslash is returned as is. A
		/// range that begins with the null or empty marker must consist of that marker alone: \0
		/// gives null, but \0x throws. Otherwise each escape is decoded, so a\ob\c gives "a(b)".
		/// </summary>
		static string UnformatString(string stringObj, int startIndex, int length)
		{
			if (!Contains(stringObj, '\\', startIndex, length))
				return stringObj.Substring(startIndex, length);

			if (Contains(stringObj, nullConst, startIndex, nullConst.Length))
			{
				if (length != nullConst.Length)
					throw new FormatException("Invalid null format");
				return null;
			}

			if (Contains(stringObj, emptyString, startIndex, emptyString.Length))
			{
				if (length != emptyString.Length)
					throw new FormatException("Invalid empty string format");
				return string.Empty;
			}

			var result = new StringBuilder(stringObj.Length);
			for (int i = startIndex; i < startIndex + length; i++)
			{
				if (stringObj[i] == '\\')
				{
					i++;
					// A backslash at the very end of the text has no escape letter after it.
					if (i == stringObj.Length) throw new FormatException();
					switch (stringObj[i])
					{
						case '\\':
							result.Append('\\');
							break;
						case 'o':
							result.Append('(');
							break;
						case 'c':
							result.Append(')');
							break;
						case 'O':
							result.Append('[');
							break;
						case 'C':
							result.Append(']');
							break;
						case 'd':
							result.Append(';');
							break;
						default:
							throw new FormatException();
					}
				}
				else
					result.Append(stringObj[i]);
			}
			return result.ToString();
		}

		/// <summary>
		/// Byte and sbyte arrays are stored as Base64 text, and other arrays as bracketed lists.
		/// </summary>
		static ElementType GetArrayType(Type arrayType)
		{
			if (arrayType == typeof(byte[]) || arrayType == typeof(sbyte[]))
				return ElementType.ByteArray;

			return ElementType.Array;
		}

		/// <summary>
		/// An unescaped ']', ')' or ';' always ends an element, because FormatString escapes them
		/// inside strings.
		/// </summary>
		static bool IsEndOfElement(string stringObj, int index)
		{
			return index >= stringObj.Length || stringObj[index] == ']' || stringObj[index] == ')' || stringObj[index] == ';';
		}

		/// <summary>
		/// Chooses how to parse the element at startIndex from its first characters and the
		/// expected type. An empty element is accepted only for array and string types. Token
		/// prefixes are not checked when a string is expected, so a string whose text begins with
		/// "ref:" is read as text; the null marker is checked for every type.
		/// </summary>
		static ElementType GetElementType(string stringObj, Type objectType, int startIndex)
		{
			if (IsEndOfElement(stringObj, startIndex))
			{
				if (objectType.IsArray)
					return GetArrayType(objectType);

				if (objectType == typeof(string))
					return ElementType.Simple;

				throw new FormatException("Invalid type format");
			}

			switch (stringObj[startIndex])
			{
				case '(':
					return ElementType.Custom;
				case '[':
					if (objectType.IsArray)
						return ElementType.Array;
					throw new FormatException("Invalid type format");
				default:
					if (startIndex + nullConst.Length <= stringObj.Length && stringObj.Substring(startIndex, nullConst.Length) == nullConst)
						return ElementType.Null;

					if (objectType != typeof(string))
					{

						// The ref:, type: and binary: tokens need at least one character after
						// them, while surrogate: may end the text.
						if (startIndex + referenceToken.Length < stringObj.Length && stringObj.Substring(startIndex, referenceToken.Length) == referenceToken)
							return ElementType.Reference;

						if (startIndex + surrogateToken.Length <= stringObj.Length && stringObj.Substring(startIndex, surrogateToken.Length) == surrogateToken)
							return ElementType.Surrogate;

						if (startIndex + dynamicTypeToken.Length < stringObj.Length && stringObj.Substring(startIndex, dynamicTypeToken.Length) == dynamicTypeToken)
							return ElementType.Dynamic;

						if (startIndex + binaryToken.Length < stringObj.Length && stringObj.Substring(startIndex, binaryToken.Length) == binaryToken)
							return ElementType.BinaryData;
					}

					// Any other text for an array type can only be Base64 bytes.
					if (objectType.IsArray)
					{
						if (objectType == typeof(byte[]) || objectType == typeof(sbyte[]))
							return ElementType.ByteArray;

						throw new FormatException("Invalid type format");
					}
					return ElementType.Simple;
			}
		}

		/// <summary>
		/// Central reader: it detects the element kind at startIndex, advances startIndex past the
		/// element and returns its value. objectIndex is the reference id when the text is a whole
		/// reference block, and -1 for inline elements. Readers that create an object store it at
		/// that index before reading its contents.
		/// </summary>
		object Unformat(string stringObj, IBinaryDataContainer binaryData, Type objectType, ref int startIndex, int objectIndex, string[] formattedReferences, object[] references)
		{
			int byRefStartIndex = startIndex;
			try
			{
				var type = GetElementType(stringObj, objectType, startIndex);
				// A Nullable<T> slot holding a value is read as T; a null marker keeps the
				// nullable type.
				if (type != ElementType.Null && IsNullable(objectType)) objectType = GetRealType(objectType);

				switch (type)
				{
					case ElementType.Null:
						return UnformatNull(objectType, ref startIndex);
					case ElementType.Custom:
						return UnformatUserType(stringObj, binaryData, objectType, ref startIndex, objectIndex, formattedReferences, references);
					case ElementType.ByteArray:
						return UnformatByteArray(stringObj, objectType, ref startIndex, objectIndex, references);
					case ElementType.Surrogate:
						return UnformatSurrogateObject(stringObj, binaryData, objectType, ref startIndex, objectIndex, formattedReferences, references);
					case ElementType.Dynamic:
						return UnformatDynamicObject(stringObj, binaryData, ref startIndex, objectIndex, formattedReferences, references);
					case ElementType.Array:
						return UnformatArray(stringObj, binaryData, objectType, ref startIndex, objectIndex, formattedReferences, references);
					case ElementType.Reference:
						return UnformatReferenceType(stringObj, binaryData, objectType, ref startIndex, formattedReferences, references);
					case ElementType.Simple:
						return UnformatSimpleType(stringObj, objectType, ref startIndex);
					case ElementType.BinaryData:
						return UnformatBinaryData(stringObj, binaryData, ref startIndex, objectIndex, references);
					default:
						throw new FormatException("Invalid element type");
				}
			}
			catch (Exception ex)
			{
				// The element is skipped with the bracket scanner from where it started, so the
				// caller continues at the next ';' or closing bracket, and the default of the
				// expected type is returned. Nested failures are caught by the innermost call, so
				// only the failing part is replaced.
				if (!safeMode)
					throw;

				ApplicationLog.LogException(ex);
				startIndex = byRefStartIndex + GetElementLength(stringObj, byRefStartIndex);
				return ReflectionHelper.GetDefaultValue(objectType);
			}
		}

		static bool IsNullable(Type objectType)
		{
			return objectType != null && objectType.IsGenericType && objectType.GetGenericTypeDefinition() == typeof(Nullable<>);
		}

		static Type GetRealType(Type nullable)
		{
			return nullable.GetGenericArguments()[0];
		}

		/// <summary>
		/// Reads "surrogate:" followed by the surrogate's own text. The provider is chosen by the
		/// expected type; when the runtime type differed from the declared one, FormatValue has
		/// already written a type: prefix in front of the surrogate token.
		/// </summary>
		object UnformatSurrogateObject(string stringObj, IBinaryDataContainer binaryData, Type objectType, ref int startIndex, int objectIndex, string[] formattedReferences, object[] references)
		{
			startIndex += surrogateToken.Length;

			var surrogateProvider = GetSurrogateProvider(objectType);
			if (surrogateProvider == null)
				throw new FormatException("SurrogateProvider for type " + objectType.Name + " is not registered");

			var earlySurrogateProvider = surrogateProvider as IEarlySurrogateProvider;
			var lateSurrogateProvider = surrogateProvider as ILateSurrogateProvider;

			if (earlySurrogateProvider == null && lateSurrogateProvider == null)
				throw new FormatException("Surrogate provider must implement either IEarlySurrogateProvider or ILateSurrogateProvider");

			object realObject = null;
			// An early provider creates the real object before the surrogate is read, so
			// back-references inside the surrogate already resolve to the final instance.
			if (earlySurrogateProvider != null)
			{
				realObject = earlySurrogateProvider.CreateEmptyObject();
				if (realObject == null)
					throw new FormatException("earlySurrogateProvider must provide not null object");
			}

			if (objectIndex != -1)
			{
				// A late provider cannot create the object yet, so a PostponedObject takes the
				// slot and collects every place that refers to it while the surrogate is read.
				references[objectIndex] = realObject ?? new PostponedObject();
			}

			// The surrogate is read with -1 so it does not overwrite the real object's slot.
			object surrogate = Unformat(stringObj, binaryData, surrogateProvider.GetSurrogateType(), ref startIndex, -1, formattedReferences, references);
			if (realObject != null)
			{
				earlySurrogateProvider.InitializeObject(realObject, surrogate);
			}
			else
			{
				realObject = lateSurrogateProvider.CreateRealObject(surrogate);
				if (objectIndex != -1)
				{
					// Replays the collected assignments and then replaces the placeholder, so
					// later reads of this id get the real object.
					var postponed = ((PostponedObject)references[objectIndex]);
					foreach (var reference in postponed.GetReferences())
					{
						reference.ValueSetter.SetValue(reference.ReferencingObject, realObject);
					}
					references[objectIndex] = realObject;
				}
			}

			return realObject;
		}

		/// <summary>
		/// Reads "binary:offset:length" and copies length bytes starting at offset from the binary
		/// container. The offset is the container length when FormatByteArray appended the bytes: a
		/// container already holding 10 bytes receives 4 more as "binary:10:4". The element end is
		/// measured before the token is skipped.
		/// </summary>
		static byte[] UnformatBinaryData(string stringObj, IBinaryDataContainer binaryData, ref int startIndex, int objectIndex, object[] references)
		{
			var endIndex = GetElementLength(stringObj, startIndex) + startIndex;
			startIndex += binaryToken.Length;

			try
			{

				int offsetEndIndex = stringObj.IndexOf(':', startIndex);
				if (offsetEndIndex == -1)
					throw new FormatException("Invalid binary object format");
				var offset = int.Parse(stringObj.Substring(startIndex, offsetEndIndex - startIndex));
				startIndex = offsetEndIndex + 1;
				var length = int.Parse(stringObj.Substring(startIndex, endIndex - startIndex));
				startIndex = endIndex;

				var data = new byte[length];
				if (binaryData == null)
					throw new FormatException("Binary data was not provided");

				var stream = binaryData.GetReadStream();
				stream.Seek(offset, SeekOrigin.Begin);
				stream.Read(data, 0, data.Length);

				// Stored under its id so later references to the same array reuse it.
				if (objectIndex != -1)
					references[objectIndex] = data;

				return data;

			}
			catch (FormatException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FormatException("Invalid dynamic object", ex);
			}
		}


		/// <summary>
		/// Reads "type:Name:" and parses the rest as that type. objectIndex is passed on, so the
		/// reference slot receives the object itself. The name runs up to the next ':'.
		/// </summary>
		object UnformatDynamicObject(string stringObj, IBinaryDataContainer binaryData, ref int startIndex, int objectIndex, string[] formattedReferences, object[] references)
		{
			startIndex += dynamicTypeToken.Length;

			try
			{
				int typeEndIndex = stringObj.IndexOf(':', startIndex);
				if (typeEndIndex == -1)
					throw new FormatException("Invalid dynamic object format");

				string objectTypeName = stringObj.Substring(startIndex, typeEndIndex - startIndex);
				startIndex = typeEndIndex + 1;

				var objectType = TypeFormatter.Instance.GetType(objectTypeName);

				return Unformat(stringObj, binaryData, objectType, ref startIndex, objectIndex, formattedReferences, references);
			}
			catch (FormatException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new FormatException("Invalid dynamic object", ex);
			}
		}

		/// <summary>
		/// The null marker in a DateTime slot gives the default DateTime, matching IsNull on the
		/// writing side.
		/// </summary>
		static object UnformatNull(Type type, ref int index)
		{
			index += nullConst.Length;
			if (type == typeof(DateTime))
				return new DateTime();
			return null;
		}

		/// <summary>
		/// Parses the id after "ref:" and returns the object of that reference block, reading the
		/// block on first use.
		/// </summary>
		object UnformatReferenceType(string stringObj, IBinaryDataContainer binaryData, Type objectType, ref int startIndex, string[] formattedReferences, object[] references)
		{
			startIndex += referenceToken.Length;
			var index = (int)UnformatSimpleType(stringObj, typeof(int), ref startIndex);
			return GetReferenceObject(binaryData, index, objectType, formattedReferences, references);
		}

		/// <summary>
		/// Decodes Base64 text up to the end of the element; an empty element gives an empty array.
		/// sbyte arrays were written by casting each value's bit pattern, so casting back restores
		/// them: byte 255 becomes sbyte -1.
		/// </summary>
		static Array UnformatByteArray(string stringObj, Type objectType, ref int startIndex, int objectIndex, object[] references)
		{
			var endIndex = startIndex + GetElementLength(stringObj, startIndex);
			var byteArray = Convert.FromBase64String(startIndex >= stringObj.Length ? String.Empty : stringObj.Substring(startIndex, endIndex - startIndex));
			Array result = byteArray;
			if (objectType == typeof(sbyte[]))
			{
				var sbyteArray = new sbyte[byteArray.Length];
				for (int i = 0; i < byteArray.Length; i++)
				{
					sbyteArray[i] = (sbyte)byteArray[i];
				}
				result = sbyteArray;
			}

			if (objectIndex != -1)
				references[objectIndex] = result;

			startIndex = endIndex + 1; // ']'
			return result;
		}

		/// <summary>
		/// Takes everything up to the next unescaped terminator, unescapes it and parses it as the
		/// requested type; startIndex is left on the terminator.
		/// </summary>
		static object UnformatSimpleType(string stringObj, Type type, ref int startIndex)
		{
			int start = startIndex;
			while (true)
			{
				if (IsEndOfElement(stringObj, startIndex)) break;
				startIndex++;
			}
			var str = UnformatString(stringObj, start, startIndex - start);

			return StringParser.Parse(str, type);
		}

		/// <summary>
		/// Length of the element at elementStartIndex, up to the first ']', ')' or ';' outside any
		/// nested bracket pair, or to the end of the text.
		/// </summary>
		static int GetElementLength(string stringObj, int elementStartIndex)
		{
			return GetElementLength(stringObj, elementStartIndex, new Stack<char>());
		}

		/// <summary>
		/// The caller's stack must be empty, and after a normal return it is empty again, which
		/// lets SplitFormattedObjects and GetElementInfo reuse one stack. Backslashes need no
		/// handling, because escaping never puts a bracket or ';' after one. Example: from 0 in
		/// "(a=1;b=[2;3]);x" the inner ';' and brackets are nested, so the scan stops at the ';' at
		/// offset 13 and returns 13.
		/// </summary>
		static int GetElementLength(string stringObj, int elementStartIndex, Stack<char> stack)
		{
			if (stack.Count != 0) throw new ArgumentException("Stack must be empty", "stack");
			try
			{
				for (var i = elementStartIndex; i < stringObj.Length; i++)
				{
					switch (stringObj[i])
					{
						case '\\':
							break;
						case '(':
						case '[':
							stack.Push(stringObj[i]);
							break;

						case ')':
						case ']':
						case ';':
							if (stack.Count == 0)
								return i - elementStartIndex;

							// Only one Pop runs per closing character: the first test is false for
							// ')' before it pops, and the second is false for ']'. A mismatched
							// pair is a format error.
							if ((stringObj[i] == ']' && stack.Pop() != '[') ||
								(stringObj[i] == ')' && stack.Pop() != '('))
								throw new FormatException("Invalid input format");
							break;

						default:
							break;
					}
				}
			}
			catch (InvalidOperationException exception)
			{
				throw new FormatException("Invalid input format", exception);
			}
			// Reaching the end with an unclosed bracket is a format error; otherwise the element
			// runs to the end of the text.
			if (stack.Count != 0)
				throw new FormatException("Invalid input format");
			return stringObj.Length - elementStartIndex;
		}

		/// <summary>
		/// Counts the elements of one list level, starting just after its opening bracket, and
		/// measures up to the closing ']' or ')'. For "[1;2;3]" from index 1 it finds "1", "2" and
		/// "3", so subElementsCount is 3 and elementLength is 5. A list whose first character is a
		/// closer has 0 elements.
		/// </summary>
		static void GetElementInfo(string stringObj, int startIndex, out int subElementsCount, out int elementLength)
		{
			subElementsCount = 0;
			var stack = new Stack<char>();
			var index = startIndex;

			if (index < stringObj.Length && stringObj[index] != ']' && stringObj[index] != ')')
				for (; ; )
				{
					index += GetElementLength(stringObj, index, stack);
					subElementsCount++;

					if (index >= stringObj.Length || stringObj[index] == ']' || stringObj[index] == ')')
						break;

					index++;
				}
			elementLength = index - startIndex;
		}

		/// <summary>
		/// Returns the element count of the array at startIndex and checks that its closing ']' is
		/// present, for example at index 0 + 5 + 1 = 6 in "[1;2;3]".
		/// </summary>
		static int GetArrayLength(string stringObj, int startIndex)
		{
			if (stringObj[startIndex] != '[')
				throw new FormatException("Invalid array format");

			int count;
			int length;

			GetElementInfo(stringObj, startIndex + 1, out count, out length);

			if (startIndex + length + 1 >= stringObj.Length || stringObj[startIndex + length + 1] != ']')
				throw new FormatException("Invalid array format");

			return count;
		}

		/// <summary>
		/// Creates the array from the counted length and stores it under objectIndex before reading
		/// elements, so elements that refer back to this array get the same instance. Each element
		/// is read inline and must be followed by ';' or ']'; startIndex ends just past the ']'.
		/// </summary>
		object UnformatArray(string stringObj, IBinaryDataContainer binaryData, Type type, ref int startIndex, int objectIndex, string[] formattedReferences, object[] references)
		{
			var arrayLength = GetArrayLength(stringObj, startIndex);

			var newArray = Array.CreateInstance(type.GetElementType(), arrayLength);
			if (objectIndex >= 0)
				references[objectIndex] = newArray;

			if (stringObj[startIndex] != '[' || !type.IsArray)
				throw new FormatException("Invalid user object format");

			startIndex++;
			int i = 0;
			if (stringObj[startIndex] != ']')
				for (; ; )
				{
					if (startIndex >= stringObj.Length)
						throw new FormatException("Invalid user object format");

					object value = Unformat(stringObj, binaryData, type.GetElementType(), ref startIndex, -1, formattedReferences, references);
					SetArrayValue(newArray, i++, value);

					if (stringObj[startIndex] != ']' && stringObj[startIndex] != ';')
						throw new FormatException("Invalid user object format");

					if (stringObj[startIndex] == ']')
						break;

					startIndex++; // ';'
				}

			startIndex++;
			return newArray;
		}

		/// <summary>
		/// A PostponedObject value is not stored; instead the slot is registered to receive the
		/// real object later.
		/// </summary>
		static void SetArrayValue(Array array, int index, object value)
		{
			var postponedObject = value as PostponedObject;
			if (postponedObject != null)
				postponedObject.AddReference(new PostponedReference(new ArrayCell(index), array));
			else
				array.SetValue(value, index);
		}


		/// <summary>
		/// Returns the start of the element at position elementIndex in a list whose first element
		/// starts at startIndex, or -1 when the list ends first. In "[a;bb;c]" from 1, element 2
		/// starts at 6 and element 0 at 1.
		/// </summary>
		static int FindElement(string str, int startIndex, int elementIndex)
		{
			Stack<char> stack = new Stack<char>();
			int j = 0;
			int i;
			for (i = startIndex; j < elementIndex && i < str.Length; i++, j++)
			{
				i = i + GetElementLength(str, i, stack);
				if (i >= str.Length || str[i] == ']' || str[i] == ')') break;
			}

			if (j == elementIndex) return i;
			return -1;
		}

		/// <summary>
		/// Reads only the requested elements of the main array, in the order given by indices, each
		/// with the matching entry of types; indices {2, 0} return the third element and then the
		/// first. The main array is the first block, so its first element starts at position 1.
		/// </summary>
		object[] UnformatMainArray(string stringObj, IBinaryDataContainer binaryData, int[] indices, Type[] types, string[] formattedReferences, object[] references)
		{
			if (types == null)
				throw new ArgumentNullException("types");

			if (indices == null)
				throw new ArgumentNullException("indices");

			if (types.Length != indices.Length)
				throw new ArgumentOutOfRangeException("indices");

			if (stringObj.Length == 0 && types.Length != 0)
				throw new FormatException("Invalid string format");

			var result = new object[types.Length];

			for (int i = 0; i < types.Length; i++)
			{
				int startIndex = FindElement(stringObj, 1, indices[i]);

				if (startIndex < 0)
					throw new FormatException("Invalid input object format");

				result[i] = Unformat(stringObj, binaryData, types[i], ref startIndex, -1, formattedReferences, references);
			}

			return result;
		}

		/// <summary>
		/// Value types use Activator; reference types need a parameterless constructor, which may
		/// be non-public.
		/// </summary>
		static object CreateInstance(Type type)
		{
			if (type.IsValueType) return Activator.CreateInstance(type);

			var constructor =
				type.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, new Type[0], null);

			if (constructor == null)
				throw new MissingMethodException("No parameterless constructor was found for type " + type.Name);

			return constructor.Invoke(null);
		}

		/// <summary>
		/// Reads "(Name=value;...)". The instance is created and stored under objectIndex before
		/// any member is read, so cycles resolve to it. Members are matched by name through
		/// GetDataElement, so their order in the text does not matter.
		/// </summary>
		object UnformatUserType(string stringObj, IBinaryDataContainer binaryData, Type objectType, ref int startIndex, int objectIndex, string[] formattedReferences, object[] references)
		{
			if (stringObj[startIndex] != '(')
				throw new FormatException("Invalid user object format");

			startIndex++;
			var instance = CreateInstance(objectType);
			if (objectIndex >= 0)
				references[objectIndex] = instance;

			if (stringObj[startIndex] != ')')
			{
				for (; ; )
				{
					if (startIndex >= stringObj.Length)
						throw new FormatException("Invalid user object format");

					var index = stringObj.IndexOf('=', startIndex);
					if (index == -1)
						throw new FormatException("Invalid user object format");

					var fieldName = stringObj.Substring(startIndex, index - startIndex);
					startIndex = index;
					startIndex++; // skip '='

					if (startIndex >= stringObj.Length)
						throw new FormatException("Invalid user object format");

					var dataElement = GetDataElement(objectType, fieldName);
					// An unknown member name throws when safeMode is off; otherwise the exception
					// is logged and the member's value skipped with the bracket scanner.
					if (dataElement == null)
					{
						try
						{
							throw new FormatException("Object type " + objectType.Name + " doesn't contain the field " + fieldName);
						}
						catch (FormatException ex)
						{
							if (!safeMode)
								throw;

							ApplicationLog.LogException(ex);
							startIndex += GetElementLength(stringObj, startIndex);
						}
					}
					else
					{
						var value = Unformat(stringObj, binaryData, dataElement.Type, ref startIndex, -1, formattedReferences, references);
						SetElementValue(instance, dataElement, value);
					}

					// After a member the position must be on ';' before the next name, or on ')'
					// closing the object; startIndex ends just past ')'.
					if (stringObj[startIndex] != ')' && stringObj[startIndex] != ';')
						throw new FormatException("Invalid user object format");

					if (stringObj[startIndex] == ')')
						break;

					startIndex++; // skip ';'
				}
			}
			startIndex++;
			return instance;
		}

		/// <summary>
		/// Same deferral as SetArrayValue, with the member itself as the setter.
		/// </summary>
		static void SetElementValue(object target, IDataElement dataElement, object value)
		{
			var postponedObject = value as PostponedObject;
			if (postponedObject != null)
				postponedObject.AddReference(new PostponedReference(dataElement, target));
			else
				dataElement.SetValue(target, value);
		}

		/// <summary>
		/// Reference blocks are read lazily and cached. A non-null slot, including a
		/// PostponedObject placeholder, is returned directly; otherwise the block text is parsed
		/// from its start with its own id, so the new object stores itself.
		/// </summary>
		object GetReferenceObject(IBinaryDataContainer binaryData, int index, Type objectType, string[] formattedReferences, object[] references)
		{
			if (references[index] != null)
				return references[index];

			int startIndex = 0;
			return Unformat(formattedReferences[index], binaryData, objectType, ref startIndex, index, formattedReferences, references);
		}

		#endregion

		#region Overriden methods

		#region Object formatter implementation

		/// <summary>
		/// Reads the block starting at blockStartIndex. Without indices, every element is returned
		/// in order; without types, each expected type is null. Block 0 of the split is the main
		/// array and block k+1 is the text of reference id k, which is why both reference arrays
		/// are one shorter than the block list.
		/// </summary>
		public override object[] Unformat(FormattedData data, int blockStartIndex, int[] indices, Type[] objectTypes)
		{
			if (data == null) throw new ArgumentNullException("data");

			int elementCount = GetElementCount(data.FormattedString, blockStartIndex);
			if (indices == null)
			{
				indices = new int[elementCount];
				for (int m = 0; m < elementCount; m++)
				{
					indices[m] = m;
				}
			}
			if (objectTypes == null)
				objectTypes = new Type[elementCount];

			var formattedBlocks = SplitFormattedObjects(data.FormattedString, blockStartIndex);
			var formattedReferences = new string[formattedBlocks.Length - 1];
			for (int i = 0; i < formattedReferences.Length; i++)
				formattedReferences[i] = formattedBlocks[i + 1];
			var references = new object[formattedBlocks.Length - 1];

			return UnformatMainArray(formattedBlocks[0], data.BinaryData, indices, objectTypes, formattedReferences, references);
		}

		/// <summary>
		/// Element count of the main array at the start of the block.
		/// </summary>
		public override int GetElementCount(string obj, int blockStartIndex)
		{
			return GetArrayLength(obj, blockStartIndex);
		}

		/// <summary>
		/// Blocks appended to one builder are separated by ";\next:". blockLength excludes the ';',
		/// and nextBlockStart is -1 for the last block. For "[1];\next:[2]" from 0 the token is at
		/// 4, so blockLength is 3 and nextBlockStart is 10.
		/// </summary>
		public override void GetBlockLength(string obj, int blockStart, out int blockLength, out int nextBlockStart)
		{
			if (blockStart >= obj.Length)
				throw new ArgumentException("Must be less than the string length");

			nextBlockStart = -1;
			var nextItemStart = GetNextItemToken(obj, blockStart);
			if (nextItemStart < obj.Length)
				nextBlockStart = nextItemStart + nextItemToken.Length;

			blockLength = nextItemStart - 1 - blockStart;
		}

		/// <summary>
		/// A match counts only right after a ';'. An escaped backslash from string content is
		/// preceded by another backslash, so it cannot pass this test. Returns Length + 1 when no
		/// separator follows, which makes GetBlockLength's length reach the end of the string.
		/// </summary>
		static int GetNextItemToken(string obj, int startIndex)
		{
			if (startIndex >= obj.Length)
				return obj.Length + 1;

			while ((startIndex = obj.IndexOf(nextItemToken, startIndex)) != -1)
			{
				// A token at position 0 has no preceding character to check.
				if (startIndex == 0) throw new FormatException("Invalid block format");

				if (obj[startIndex - 1] == ';')
					return startIndex;
				startIndex++;
			}

			return obj.Length + 1;
		}

		#endregion

		/// <summary>
		/// Appends one block: the main array of objs, then one ';'-separated block per referenced
		/// object in id order. formatInfoProvider gives the flags for each top-level position and
		/// defaults to none, so top-level values get a type prefix only when the caller asks for
		/// one.
		/// </summary>
		public override void AppendObjectsBlock(StringBuilder stringBuilder, IBinaryDataContainer binaryData, object[] objs, Func<int, ObjectFormatInfo> formatInfoProvider)
		{
			if (objs == null)
				throw new ArgumentNullException("objs");

			var referenceManager = new ReferenceManager();
			if (formatInfoProvider == null)
				formatInfoProvider = index => ObjectFormatInfo.None;

			// Separates this block from an earlier one in the same builder.
			if (stringBuilder.Length > 0)
				stringBuilder.Append(';').Append(nextItemToken);

			FormatArray(objs, referenceManager, stringBuilder, binaryData, formatInfoProvider);

			// Resolution pass with a null builder: formatting each registered object registers
			// what it refers to, and Count is read again on every iteration so newly added objects
			// are walked too. This collects every FormatInfo flag before any block is written.
			for (int i = 0; i < referenceManager.Count; i++)
				ResolveReferences(referenceManager.GetObject(i), referenceManager);

			// Writing pass: the block for id i uses the flags collected for i, such as the type
			// prefix or binary output.
			for (int i = 0; i < referenceManager.Count; i++)
			{
				stringBuilder.Append(';');
				FormatValue(referenceManager.GetObject(i), referenceManager, stringBuilder, binaryData, referenceManager.GetFormatInfo(i));
			}
		}

		/// <summary>
		/// Splits a block into its top-level ';'-separated parts, stopping at the end of the string
		/// or at a part that begins with the separator token of the next block.
		/// </summary>
		static string[] SplitFormattedObjects(string formattedObjects, int startIndex)
		{
			List<string> result = new List<string>();
			var stack = new Stack<char>();
			while (true)
			{
				var elementLength = GetElementLength(formattedObjects, startIndex, stack);
				var str = startIndex == formattedObjects.Length ? string.Empty : formattedObjects.Substring(startIndex, elementLength);
				if (str.StartsWith(nextItemToken))
					break;

				result.Add(str);
				startIndex += elementLength;
				if (startIndex >= formattedObjects.Length)
					break;

				if (formattedObjects[startIndex] != ';')
					throw new FormatException("Invalid string format");

				startIndex++;
			}
			return result.ToArray();
		}

		static void FormatNull(StringBuilder result)
		{
			if (result == null) return;
			result.Append(nullConst);
		}

		/// <summary>
		/// Escapes the characters the scanners treat as structure. An empty string right after '['
		/// is written as the empty marker, so "[\e]" (one empty string) differs from "[]" (no
		/// elements); anywhere else an empty string writes nothing.
		/// </summary>
		static void FormatString(string str, StringBuilder result)
		{
			if (result == null) return;

			if (result.Length != 0 && result[result.Length - 1] == '[' && str == string.Empty)
			{
				result.Append(emptyString);
				return;
			}

			for (int i = 0; i < str.Length; i++)
			{
				switch (str[i])
				{
					case '\\':
						result.Append(@"\\");
						break;
					case '(':
						result.Append(@"\o");
						break;
					case ')':
						result.Append(@"\c");
						break;
					case '[':
						result.Append(@"\O");
						break;
					case ']':
						result.Append(@"\C");
						break;
					case ';':
						result.Append(@"\d");
						break;
					default:
						result.Append(str[i]);
						break;
				}
			}
		}

		/// <summary>
		/// Writes "ref:N" and merges this use's flags into the object's entry. It runs in both
		/// passes, so the flags are complete after the resolution pass.
		/// </summary>
		static void FormatReference(object obj, ReferenceManager referenceManager, StringBuilder result, ObjectFormatInfo formatInfo)
		{
			var referenceObj = referenceManager.GetObjectInfo(obj);
			referenceObj.FormatInfo |= formatInfo;

			if (result != null)
				result.Append(string.Format("{0}{1}", referenceToken, referenceObj.ReferenceId));
		}

		/// <summary>
		/// The default DateTime is written as null, and the reader returns it for the null marker
		/// in a DateTime slot.
		/// </summary>
		static bool IsNull(object obj)
		{
			return obj == null || obj.Equals(new DateTime());
		}

		void ResolveReferences(object obj, ReferenceManager referenceManager)
		{
			FormatValue(obj, referenceManager, null, null, ObjectFormatInfo.None);
		}

		/// <summary>
		/// Writes a value inline. The type prefix comes first, so a reader resolves the type before
		/// it meets the null marker, the surrogate token or the value. Arrays nested here check
		/// each element's type instead of using a provider.
		/// </summary>
		void FormatValue(object obj, ReferenceManager referenceManager, StringBuilder result, IBinaryDataContainer binaryData, ObjectFormatInfo formatInfo)
		{
			if (NeedWriteTypeInfo(formatInfo) && obj != null)
				FormatTypeInfo(obj.GetType(), result);

			if (IsNull(obj))
			{
				FormatNull(result);
				return;
			}

			if (obj != null)
			{
				if (StringParser.IsSimpleType(obj.GetType()))
					FormatSimpleType(obj, result);
				else
				{
					var ary = obj as Array;
					if (ary != null)
					{
						if (obj is byte[] || obj is sbyte[])
							FormatByteArray(ary, result, binaryData, formatInfo);
						else
							FormatArray(ary, referenceManager, result, binaryData, null);
					}
					else
						FormatUserType(obj, referenceManager, result, binaryData);
				}
			}
		}

		/// <summary>
		/// Entry point for a member or array element: reference types become references, and
		/// everything else is written inline.
		/// </summary>
		void Format(object obj, ReferenceManager referenceManager, StringBuilder result, IBinaryDataContainer binaryData, ObjectFormatInfo formatInfo)
		{
			if (FormattedByReference(obj))
				FormatReference(obj, referenceManager, result, formatInfo);
			else
				FormatValue(obj, referenceManager, result, binaryData, formatInfo);
		}

		/// <summary>
		/// Writes nothing in the resolution pass, so bytes are appended to the container only once.
		/// Binary output needs both a container and the FormatAsBinary flag; otherwise Base64 is
		/// written. sbyte values are cast to their byte bit pattern.
		/// </summary>
		static void FormatByteArray(Array obj, StringBuilder result, IBinaryDataContainer binaryData, ObjectFormatInfo formatInfo)
		{
			if (result == null) return;
			var buffer = obj as byte[];
			if (buffer == null)
			{
				var sbuffer = (sbyte[])obj;
				buffer = new byte[obj.Length];
				for (int i = 0; i < buffer.Length; ++i)
				{
					buffer[i] = (byte)sbuffer[i];
				}
			}
			if (binaryData != null && (formatInfo & ObjectFormatInfo.FormatAsBinary) != 0)
			{
				result.Append(binaryToken).Append(binaryData.Length).Append(':').Append(buffer.Length);
				binaryData.Append(buffer);
			}
			else
				result.Append(Convert.ToBase64String(buffer));
		}

		#endregion

		#region Static methods

		/// <summary>
		/// Type info is needed when the runtime type differs from the declared one, except for null
		/// and for a T value in a Nullable&lt;T&gt; slot. An int in an object member gets a prefix;
		/// an int in an int? member does not.
		/// </summary>
		static bool NeedWriteTypeInfo(object value, Type containerType)
		{
			return !(value == null ||
				 value.GetType() == containerType ||
				 (containerType.IsGenericType &&
				  containerType.GetGenericTypeDefinition() == typeof(Nullable<>) &&
				  value.GetType() == containerType.GetGenericArguments()[0]));
		}

		static bool NeedWriteTypeInfo(ObjectFormatInfo formatInfo)
		{
			return (formatInfo & ObjectFormatInfo.WriteTypeInfo) != 0;
		}

		static ObjectFormatInfo GetElementFormatInfo(object element, Type knownType)
		{
			if (!NeedWriteTypeInfo(element, knownType))
				return ObjectFormatInfo.None;

			return ObjectFormatInfo.WriteTypeInfo;
		}

		/// <summary>
		/// Writes "[a;b;c]", with ';' only between elements. Without a provider, each element gets
		/// type info when its runtime type differs from the array's element type.
		/// </summary>
		void FormatArray(Array obj, ReferenceManager referenceManager, StringBuilder result, IBinaryDataContainer binaryData, Func<int, ObjectFormatInfo> formatInfoProvider)
		{
			if (result != null)
				result.Append('[');
			int i = 0;
			var arrayElementType = obj.GetType().GetElementType();
			while (i < obj.Length)
			{
				var elementObject = obj.GetValue(i);
				ObjectFormatInfo formatInfo = formatInfoProvider != null ? formatInfoProvider(i) : GetElementFormatInfo(elementObject, arrayElementType);
				Format(elementObject, referenceManager, result, binaryData, formatInfo);

				if (++i == obj.Length)
					break;

				if (result != null)
					result.Append(';');
			}

			if (result != null)
				result.Append(']');
		}

		/// <summary>
		/// DateTime uses the same format as StringParser.DateTimeFormat. Other convertible values
		/// use the invariant culture, so the text parses the same way regardless of the current
		/// culture.
		/// </summary>
		static void FormatSimpleType(object obj, StringBuilder result)
		{
			if (result == null)
				return;
			string str;
			var convertible = obj as IConvertible;
			if (obj is DateTime)
				str = ((DateTime)obj).ToString("yyyy/MM/dd HH:mm:ss.fff", DateTimeFormatInfo.InvariantInfo);
			else if (convertible != null)
			{
				if (obj is Enum)
					// enum can have different base types, that's why we should extract it's 
					// base value explicitly and convert it to string with invariant format
					str = convertible.ToInt32(CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
				else
					str = convertible.ToString(CultureInfo.InvariantCulture);
			}
			else
				throw new NotSupportedException(string.Format("Type {0} is not a simple type", obj.GetType().Name));

			FormatString(str, result);
		}

		/// <summary>
		/// Writes "type:Name:" with the TypeFormatter name that UnformatDynamicObject passes back
		/// to TypeFormatter.GetType.
		/// </summary>
		static void FormatTypeInfo(Type type, StringBuilder result)
		{
			if (result == null)
				return;
			string typeName = TypeFormatter.Instance.GetTypeName(type);
			result.Append(string.Format("{0}{1}:", dynamicTypeToken, typeName));
		}

		#endregion
	}
}
