using System;
using System.Diagnostics.Contracts;
using System.Text;
using Mitevo.Common.Serialization;

namespace SyteZa.ClientServer.Formatting
{
	/// <summary>
	/// Formatter used to convert objects
	/// to text and back again.
	/// </summary>
	public abstract class ObjectFormatter
	{
		/// <summary>
		/// Default <see cref="ObjectFormatter"/> to use.
		/// </summary>
        public static ObjectFormatter Default = new Mitevo.Common.Serialization.FieldsFormatter();

		/// <summary>
		/// binaryData may be null, in which case there is no binary side container.
		/// formatInfoProvider maps an object's index to its format options and may be null.
		/// </summary>
		public abstract void AppendObjectsBlock(StringBuilder stringBuilder, IBinaryDataContainer binaryData, object[] objs, Func<int, ObjectFormatInfo> formatInfoProvider);

		public string FormatObjects(object[] objs, Func<int, ObjectFormatInfo> formatInfoProvider)
		{
			var stringBuilder = new StringBuilder();
			AppendObjectsBlock(stringBuilder, null, objs, formatInfoProvider);
			return stringBuilder.ToString();
		}

		public FormattedData FormatObjectsWithBinary(object[] objs, Func<int, ObjectFormatInfo> formatInfoProvider)
		{
			var stringBuilder = new StringBuilder();
			var binaryData = new BinaryDataContainer();
			AppendObjectsBlock(stringBuilder, binaryData, objs, formatInfoProvider);
			return new FormattedData(stringBuilder.ToString(), binaryData);
		}

		public string FormatObjects(object[] objs, bool[] writeTypeInfo)
		{
			// A null flags array becomes a null provider, and each flag becomes WriteTypeInfo or
			// None for its index. The array must cover every object index.
			return FormatObjects(objs, writeTypeInfo != null ? index => writeTypeInfo[index] ? ObjectFormatInfo.WriteTypeInfo : ObjectFormatInfo.None : (Func<int, ObjectFormatInfo>) null);
		}

		public void AppendObjectsBlock(StringBuilder stringBuilder, object[] objs)
		{
			AppendObjectsBlock(stringBuilder, null, objs, null);
		}

		public string FormatObjects(object[] objs)
		{
			return FormatObjects(objs, (Func<int, ObjectFormatInfo>)null);
		}

		public void AppendBlock(StringBuilder stringBuilder, object obj, bool writeTypeInfo)
		{
			// Single-object overloads wrap the object in a one-element array, so it is always at
			// index 0.
			this.AppendObjectsBlock(stringBuilder, null, new[] { obj }, index => writeTypeInfo ? ObjectFormatInfo.WriteTypeInfo : ObjectFormatInfo.None);
		}

		public FormattedData FormatWithBinary(object obj, ObjectFormatInfo formatInfo)
		{
			return this.FormatObjectsWithBinary(new[] { obj }, index => formatInfo);
		}

		public string Format(object obj)
		{
			return this.FormatObjects(new[] { obj }, (Func<int, ObjectFormatInfo>)null);
		}

		public string Format(object obj, bool writeTypeInfo)
		{
			return this.FormatObjects(new[] { obj }, new[] { writeTypeInfo });
		}

		public void AppendBlock(StringBuilder stringBuilder, object obj)
		{
			this.AppendObjectsBlock(stringBuilder, null, new[] { obj }, null);
		}

		public void AppendBlock(StringBuilder stringBuilder, IBinaryDataContainer container, object obj)
		{
			this.AppendObjectsBlock(stringBuilder, container, new[] { obj }, null);
		}

		public FormattedData FormatWithBinary(object obj)
		{
			return this.FormatObjectsWithBinary(new[] { obj }, null);
		}

		/// <summary>
		/// Unformats part of the source object, path to the part is given by indices, block is defined by blockStartIndex.
		/// Expected types of each section of the data to deformat is given by types.
		/// </summary>
		/// <param name="data">Part of the string to parse.</param>
		/// <param name="blockStartIndex">Block offset within the source string.</param>
		/// <param name="indices">
		/// Integer array defining the path to part of the source string:
		/// [3, 1] means retrieve the 1st element of the sub-block defined by 3.
		/// </param>
		/// <param name="types">Expected types of the object retrieved by the path.</param>
		/// <returns>Part of the source object.</returns>
		public abstract object[] Unformat(FormattedData data, int blockStartIndex, int[] indices, Type[] types);
		
		/// <summary>
		/// Unformats part of the source object, path to the part is given by indices.
		/// </summary>
		/// <param name="obj">Part of the string to parse.</param>
		/// <param name="indices">
		/// Integer array defining the path to part of the source string:
		/// [3, 1] means retrieve the 1st element of the sub-block defined by 3.
		/// </param>
		/// <returns>Part of the source object.</returns>
		public object[] Unformat(string obj, int[] indices, Type[] types)
		{
			// Text-only input is wrapped with no binary data and parsed from offset 0.
			return Unformat(new FormattedData(obj, null), 0, indices, types);
		}

		/// <summary>
		/// Unformats part of the source object, path to the part is given by indices.
		/// </summary>
		/// <param name="obj">Part of the string to parse.</param>
		/// <param name="indices">
		/// Integer array defining the path to part of the source string:
		/// [3, 1] means retrieve the 1st element of the sub-block defined by 3.
		/// </param>
		/// <returns>Part of the source object.</returns>
		public object[] Unformat(FormattedData obj, int[] indices, Type[] types)
		{
			return Unformat(obj, 0, indices, types);
		}

		public object[] Unformat(string obj, int blockStartIndex, Type[] types)
		{
			return Unformat(new FormattedData(obj, null), blockStartIndex, null, types);
		}

		public object[] Unformat(string obj, Type[] types)
		{
			return Unformat(obj, null, types);
		}

		public object[] Unformat(string obj)
		{
			return Unformat(obj, null, null);
		}

		public object Unformat(string obj, int blockStartIndex, int index)
		{
			return Unformat(new FormattedData(obj, null), blockStartIndex, new[] { index }, null)[0];
		}

		public object Unformat(string obj, int index)
		{
			return Unformat(obj, new[] { index }, null)[0];
		}

		public object Unformat(string obj, int blockStartIndex, int index, Type type)
		{
			return Unformat(new FormattedData(obj, null), blockStartIndex, new[] { index }, new[] { type })[0];
		}

		public object Unformat(string obj, int index, Type type)
		{
			return Unformat(obj, new[] { index }, new[] { type })[0];
		}

		public object Unformat(FormattedData data, int index, Type type)
		{
			return Unformat(data, 0, new[] { index }, new[] { type })[0];
		}

		public T Unformat<T>(string obj, int blockStartIndex, int index)
		{
			return (T)Unformat(new FormattedData(obj, null), blockStartIndex, new[] { index }, new[] { typeof(T) })[0];
		}

		public T Unformat<T>(FormattedData obj, int blockStartIndex, int index)
		{
			return (T)Unformat(obj, blockStartIndex, new[] { index }, new[] { typeof(T) })[0];
		}

		public T Unformat<T>(string obj)
		{
			// new int[1] is the path [0], which selects the first element of the block.
			return (T)Unformat(new FormattedData(obj, null), 0, new int[1], new[] { typeof(T) })[0];
		}

		public T Unformat<T>(string obj, int index)
		{
			return (T) Unformat(obj, new[] {index}, new[] {typeof (T)})[0];
		}

		public T Unformat<T>(FormattedData obj, int index)
		{
			return (T)Unformat(obj, 0, new[] { index }, new[] { typeof(T) })[0];
		}

		public object Unformat(string obj, Type type)
		{
			return Unformat(obj, new int[1], new[] { type })[0];
		}

		public T Unformat<T>(FormattedData formattedData)
		{
			return (T)Unformat(formattedData, 0, new int[1], new[] { typeof(T) })[0];
		}

		public int GetElementCount(string obj)
		{
			return GetElementCount(obj, 0);
		}

		/// <summary>
		/// Splits a string into its consecutive top-level blocks. An empty string gives an empty
		/// array.
		/// </summary>
		public string[] GetBlocks(string obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (string.IsNullOrEmpty(obj))
			{
				return new string[0];
			}
			int start = 0, blockLength, nextBlockStart;
			var blocks = new System.Collections.Generic.List<string>();
			// GetBlockLength reports a negative next start after the last block, and that ends the
			// loop.
			while (start >= 0)
			{
				GetBlockLength(obj, start, out blockLength, out nextBlockStart);
				blocks.Add(obj.Substring(start, blockLength));
				start = nextBlockStart;
			}
			return blocks.ToArray();
		}

		/// <summary>
		/// Counts the elements in the block that starts at blockStartIndex.
		/// </summary>
		public abstract int GetElementCount(string obj, int blockStartIndex);

		/// <summary>
		/// Gives the length of the block at blockStart and where the next one begins, or a negative
		/// value when there is none.
		/// </summary>
		public abstract void GetBlockLength(string obj, int blockStart, out int blockLength, out int nextBlockStart);
	}
}
