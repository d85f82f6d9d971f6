// Stand-in for the Amf library's AmfWriter (outside library): writes an AMF0 message (big-endian) whose header and body
// values are AMF3 (AMF0 marker 0x11), with the string, object and trait reference tables of AMF3.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf
{
	public class AmfWriter
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		Stream stream;
		Dictionary<string, int> strings = new Dictionary<string, int>();
		Dictionary<object, int> objects = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		int objectCount; // dates take a place in the object table too
		Dictionary<string, int> traits = new Dictionary<string, int>();

		public AmfWriter(Stream stream)
		{
			this.stream = stream;
		}

		public void WriteInt16(short value)
		{
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}

		public void Write(AmfHeader header)
		{
			WriteUtf(header.Name ?? "");
			stream.WriteByte((byte)(header.Required ? 1 : 0));
			WriteAmf0(header.Value);
		}

		public void Write(AmfBody body)
		{
			WriteUtf(body.Target ?? "null");
			WriteUtf(body.Response ?? "null");
			WriteAmf0(body.Content);
		}

		void WriteUtf(string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			WriteInt16((short)bytes.Length);
			stream.Write(bytes, 0, bytes.Length);
		}

		// AMF0 gives the value's byte length first, so the value is written to a buffer, with reference tables of its own.
		void WriteAmf0(object value)
		{
			MemoryStream buffer = new MemoryStream();
			buffer.WriteByte(0x11);
			new AmfWriter(buffer).WriteAmf3(value);
			byte[] length = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(length, (int)buffer.Length);
			stream.Write(length, 0, 4);
			buffer.WriteTo(stream);
		}

		void WriteAmf3(object value)
		{
			if (value == null) {
				stream.WriteByte(0x01);
			} else if (value is bool) {
				stream.WriteByte((byte)((bool)value ? 0x03 : 0x02));
			} else if ((value is int || value is long || value is short || value is byte) && IsU29(Convert.ToInt64(value))) {
				stream.WriteByte(0x04);
				WriteU29(Convert.ToInt32(value) & 0x1FFFFFFF);
			} else if (value is int || value is long || value is short || value is byte || value is float || value is double) {
				stream.WriteByte(0x05);
				WriteDouble(Convert.ToDouble(value));
			} else if (value is string) {
				stream.WriteByte(0x06);
				WriteString((string)value);
			} else if (value is DateTime) {
				DateTime date = (DateTime)value;
				stream.WriteByte(0x08);
				objectCount++;
				WriteU29(1);
				WriteDouble(((date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date) - Epoch).TotalMilliseconds);
			} else if (value is Amf3Object || value is Amf3Array || value is IDictionary || value is IList) {
				stream.WriteByte((byte)(value is Amf3Object ? 0x0A : 0x09));
				int index;
				if (objects.TryGetValue(value, out index)) {
					WriteU29(index << 1);
					return;
				}
				objects[value] = objectCount++;
				if (value is Amf3Object) {
					WriteObject((Amf3Object)value);
				} else if (value is Amf3Array) {
					WriteArray(((Amf3Array)value).AssociativeArray, ((Amf3Array)value).DenseArray);
				} else {
					WriteArray(value as IDictionary, value as IList);
				}
			} else {
				throw new NotSupportedException("AMF3 cannot write a " + value.GetType());
			}
		}

		static bool IsU29(long n)
		{
			return n >= -0x10000000 && n <= 0x0FFFFFFF;
		}

		// A dictionary is written as the associative part of an array (as PHP writes its arrays).
		void WriteArray(IDictionary associative, IList dense)
		{
			WriteU29(((dense == null ? 0 : dense.Count) << 1) | 1);
			if (associative != null) {
				foreach (DictionaryEntry entry in associative) {
					WriteString(entry.Key.ToString());
					WriteAmf3(entry.Value);
				}
			}
			WriteString("");
			if (dense != null) {
				foreach (object item in dense) {
					WriteAmf3(item);
				}
			}
		}

		// Objects are written dynamic, with no sealed members; their traits are sent once per class name.
		void WriteObject(Amf3Object obj)
		{
			int index;
			if (traits.TryGetValue(obj.ClassName, out index)) {
				WriteU29((index << 2) | 1);
			} else {
				traits[obj.ClassName] = traits.Count;
				WriteU29(0x0B);
				WriteString(obj.ClassName);
			}
			foreach (KeyValuePair<string, object> member in obj.Properties) {
				WriteString(member.Key);
				WriteAmf3(member.Value);
			}
			WriteString("");
		}

		void WriteString(string text)
		{
			int index;
			if (text.Length > 0 && strings.TryGetValue(text, out index)) {
				WriteU29(index << 1);
				return;
			}
			if (text.Length > 0) {
				strings[text] = strings.Count;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			WriteU29((bytes.Length << 1) | 1);
			stream.Write(bytes, 0, bytes.Length);
		}

		void WriteU29(int value)
		{
			if (value >= 0x200000) {
				stream.WriteByte((byte)(value >> 22 | 0x80));
				stream.WriteByte((byte)(value >> 15 | 0x80));
				stream.WriteByte((byte)(value >> 8 | 0x80));
				stream.WriteByte((byte)value);
				return;
			}
			if (value >= 0x4000) {
				stream.WriteByte((byte)(value >> 14 | 0x80));
			}
			if (value >= 0x80) {
				stream.WriteByte((byte)(value >> 7 | 0x80));
			}
			stream.WriteByte((byte)(value & 0x7F));
		}

		void WriteDouble(double value)
		{
			byte[] bytes = new byte[8];
			BinaryPrimitives.WriteDoubleBigEndian(bytes, value);
			stream.Write(bytes, 0, 8);
		}
	}
}
