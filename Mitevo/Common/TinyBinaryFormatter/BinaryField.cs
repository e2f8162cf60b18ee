using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

namespace Mitevo.Common.TinyBinaryFormatter
{
	/// <summary>
	/// A named, typed value that serializes as: name length byte, name bytes, type byte, then the
	/// value payload.
	/// </summary>
	public class BinaryField
	{
		public BinaryField(string name, object value)
		{
			Name = name;
			Type = BinaryConverter.GetValueType(value);
			if (Type == BinaryValueType.Object)
			{
				// Objects and arrays are wrapped so they can be serialized recursively.
				Value = new BinaryObject(value);
			}
			else if (Type == BinaryValueType.Array)
			{
				Value = new BinaryArray((IEnumerable)value);
			}
			else
			{
				Value = value;
			}
		}

		public BinaryField(byte[] bytes)
		{
			Deserialize(bytes);
		}

		public string Name { get; private set; }
		public object Value { get; private set; }
		public BinaryValueType Type { get; private set; }

		public byte[] GetBinary()
		{
			MemoryStream memoryStream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(memoryStream);
			byte[] nameData = BinaryConverter.ToBinary(Name);
			// The length is written as one byte, so a name longer than 255 encoded bytes wraps
			// around and produces a header that cannot be read back correctly.
			writer.Write((byte)nameData.Length);
			writer.Write(nameData);
			writer.Write((byte)Type);
			if (Type == BinaryValueType.Object)
			{
				writer.Write(((BinaryObject)Value).GetBinary());
			}
			else if (Type == BinaryValueType.Array)
			{
				writer.Write(((BinaryArray)Value).GetBinary());
			}
			else
			{
				writer.Write(BinaryConverter.GetFieldBinary(Value, Type));
			}

			writer.Flush();
			writer.Close();

			return memoryStream.ToArray();
		}

		private void Deserialize(byte[] bytes)
		{
			BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
			byte nameLength = reader.ReadByte();
			byte[] nameData = reader.ReadBytes(nameLength);
			Name = BinaryConverter.ToString(nameData);
			Type = (BinaryValueType)reader.ReadByte();
			// Everything after the name and type bytes is treated as this field's payload, so the
			// byte array must hold exactly one field.
			byte[] objectData = reader.ReadBytes((int)(bytes.Length - reader.BaseStream.Position));
			if (Type == BinaryValueType.Object)
			{//BinaryObject
				Value = new BinaryObject(objectData);
			}
			else if (Type == BinaryValueType.Array)
			{
				Value = new BinaryArray(objectData);
			}
			else
			{
				Value = BinaryConverter.GetFieldFromBinary(objectData, Type);
			}
		}

		public override string ToString()
		{
			return string.Format("{0}({1}) : {2}", Name, this.Type, this.Value);
		}
	}
}
