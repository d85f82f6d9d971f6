// Stand-in for the Amf library's AmfParser (outside library): reads an AMF0 message (big-endian) whose header and body
// values are AMF3 (AMF0 marker 0x11), with the string, object and trait reference tables of AMF3.
// Integers read back as int, doubles as double, dates as UTC DateTime, arrays as Amf3Array, objects as Amf3Object.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Amf
{
	public class AmfParser
	{
		static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		class Traits
		{
			public string ClassName;
			public bool Dynamic;
			public List<string> Members = new List<string>();
		}

		Stream stream;
		List<string> strings = new List<string>();
		List<object> objects = new List<object>();
		List<Traits> traits = new List<Traits>();

		public AmfParser(Stream stream)
		{
			this.stream = stream;
		}

		public short ReadInt16()
		{
			return BinaryPrimitives.ReadInt16BigEndian(ReadBytes(2));
		}

		internal int ReadInt32()
		{
			return BinaryPrimitives.ReadInt32BigEndian(ReadBytes(4));
		}

		internal int ReadByte()
		{
			int b = stream.ReadByte();
			if (b < 0) {
				throw new EndOfStreamException("AMF data ends too early");
			}
			return b;
		}

		byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[count];
			stream.ReadExactly(bytes, 0, count);
			return bytes;
		}

		internal string ReadUtf()
		{
			return Encoding.UTF8.GetString(ReadBytes((ushort)ReadInt16()));
		}

		// Each AMF0 value switched to AMF3 starts with empty reference tables.
		internal object ReadAmf0()
		{
			int marker = ReadByte();
			// Only AMF0 null (0x05), undefined (0x06) and the AMF3 switch (0x11) are read here;
			// every other AMF0 type that the format defines, such as number (0x00) or string
			// (0x02), throws.
			if (marker == 0x05 || marker == 0x06) {
				return null;
			}
			if (marker != 0x11) {
				throw new NotSupportedException("AMF0 marker " + marker);
			}
			return new AmfParser(stream).ReadAmf3();
		}

		object ReadAmf3()
		{
			int marker = ReadByte();
			// The AMF3 format also defines XML (0x07, 0x0B), ByteArray (0x0C), vectors and
			// dictionary (0x0D to 0x11); this stub throws on them.
			switch (marker) {
				case 0x00: case 0x01: return null;
				case 0x02: return false;
				case 0x03: return true;
				case 0x04: int n = ReadU29(); return (n & 0x10000000) != 0 ? n - 0x20000000 : n;
				case 0x05: return ReadDouble();
				case 0x06: return ReadString();
				case 0x08: return ReadDate();
				case 0x09: return ReadArray();
				case 0x0A: return ReadObject();
				default: throw new NotSupportedException("AMF3 marker " + marker);
			}
		}

		object ReadDate()
		{
			int flag = ReadU29();
			if ((flag & 1) == 0) {
				return objects[flag >> 1];
			}
			DateTime date = Epoch.AddMilliseconds(ReadDouble());
			objects.Add(date);
			return date;
		}

		object ReadArray()
		{
			int flag = ReadU29();
			if ((flag & 1) == 0) {
				return objects[flag >> 1];
			}
			Amf3Array array = new Amf3Array();
			objects.Add(array);
			for (string key = ReadString(); key != ""; key = ReadString()) {
				array.AssociativeArray[key] = ReadAmf3();
			}
			for (int i = 0; i < flag >> 1; i++) {
				array.DenseArray.Add(ReadAmf3());
			}
			return array;
		}

		object ReadObject()
		{
			int flag = ReadU29();
			if ((flag & 1) == 0) {
				return objects[flag >> 1];
			}
			Traits t;
			if ((flag & 2) == 0) {
				t = traits[flag >> 2];
			} else {
				// AMF3 defines externalizable objects, but this stub throws on them instead of
				// reading them.
				if ((flag & 4) != 0) {
					throw new NotSupportedException("AMF3 externalizable objects");
				}
				t = new Traits();
				t.Dynamic = (flag & 8) != 0;
				t.ClassName = ReadString();
				for (int i = 0; i < flag >> 4; i++) {
					t.Members.Add(ReadString());
				}
				traits.Add(t);
			}
			Amf3Object obj = new Amf3Object();
			obj.ClassName = t.ClassName;
			objects.Add(obj);
			foreach (string member in t.Members) {
				obj[member] = ReadAmf3();
			}
			if (t.Dynamic) {
				for (string key = ReadString(); key != ""; key = ReadString()) {
					obj[key] = ReadAmf3();
				}
			}
			return obj;
		}

		string ReadString()
		{
			int flag = ReadU29();
			if ((flag & 1) == 0) {
				return strings[flag >> 1];
			}
			string text = Encoding.UTF8.GetString(ReadBytes(flag >> 1));
			if (text.Length > 0) {
				strings.Add(text);
			}
			return text;
		}

		int ReadU29()
		{
			int value = 0;
			for (int i = 0; i < 3; i++) {
				int b = ReadByte();
				if (b < 0x80) {
					return (value << 7) | b;
				}
				value = (value << 7) | (b & 0x7F);
			}
			return (value << 8) | ReadByte();
		}

		double ReadDouble()
		{
			return BinaryPrimitives.ReadDoubleBigEndian(ReadBytes(8));
		}
	}
}
