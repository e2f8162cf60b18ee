using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// Holds items of one value type and packs them as a type byte, a 16-bit count and then each
	/// item's bytes.
	/// </summary>
	public class BinaryArray
	{
		public BinaryValueType ArrayType
		{
		    get; private set;
		}

        public int Count { get { return m_array.Count; } }

        public object[] Array { get { return m_array.ToArray(); } }

        private readonly List<object> m_array = new List<object>();

		public BinaryArray(IEnumerable enumerable)
		{
			foreach (var item in enumerable)
			{
				// The first item that is not null decides how the whole array is written; null
				// items stay null.
				if (this.ArrayType == BinaryValueType.Null) this.ArrayType = BinaryConverter.GetValueType(item);
				var convItem = item != null && this.ArrayType == BinaryValueType.Object ? new BinaryObject(item) : item;

				this.m_array.Add(convItem);
			}
			// An empty sequence is marked Null so the written header still carries a defined type.
			if (this.m_array.Count == 0) this.ArrayType = BinaryValueType.Null;
		}

		public BinaryArray(byte[] binary)
		{
			this.Deserialize(binary);
		}

		public byte[] GetBinary()
		{
			var stream = new MemoryStream();
			var writer = new BinaryWriter(stream);
			var byteType = (byte)this.ArrayType;

			writer.Write(byteType);
			// The count is cast to short, so the header holds at most 32767 items.
			writer.Write((short)this.m_array.Count);

			foreach (var item in this.m_array)
			{
				var binary = item == null && !this.ArrayType.IsPrimitive() ? null : this.GetBinary(item);
				// Primitive items have a fixed size and are written without a length; other items
				// get a 32-bit length prefix, -1 for a null item.
				if (!this.ArrayType.IsPrimitive()) writer.Write(binary == null ? -1 : binary.Length);
				if (binary != null) writer.Write(binary);
			}

			writer.Flush();
			writer.Close();
			return stream.ToArray();			
		}

		private byte[] GetBinary(object item)
		{
			if (this.ArrayType == BinaryValueType.Object)
			{
				return ((BinaryObject)item).GetBinary();
			}
			return BinaryConverter.GetFieldBinary(item, this.ArrayType);
		}

		private void Deserialize(byte[] bytes)
		{
			var reader = new BinaryReader(new MemoryStream(bytes));
			this.ArrayType = (BinaryValueType)reader.ReadByte();
			var countItems = reader.ReadInt16();
			for (int i = 0; i < countItems; i++)
			{
				// Reading mirrors writing: a fixed size for primitives, otherwise the 32-bit
				// length prefix.
				var size = this.ArrayType.IsPrimitive() ? this.ArrayType.PrimitiveSize() : reader.ReadInt32();
				this.m_array.Add(size < 0 ? null : this.GetObject(reader.ReadBytes(size)));
			}
		}

		private object GetObject(byte[] binary)
		{
			if (this.ArrayType == BinaryValueType.Object)
			{
				return new BinaryObject(binary);
			}
			return BinaryConverter.GetFieldFromBinary(binary, this.ArrayType);
		}

		public override string ToString()
		{
			return string.Format("ArrayType: {0}, CountItems: {1}", this.ArrayType.ToString(), this.m_array.Count);
		}
    }
}
