// Stand-in for the Amf library's AmfHeader and AmfBody (outside library): the parts of an AMF0 message.
namespace Amf
{
	public class AmfHeader
	{
		public string Name;
		public bool Required;
		public object Value;

		public static AmfHeader Read(AmfParser parser)
		{
			AmfHeader header = new AmfHeader();
			header.Name = parser.ReadUtf();
			header.Required = parser.ReadByte() != 0;
			parser.ReadInt32(); // byte length of the value, not needed to read it
			header.Value = parser.ReadAmf0();
			return header;
		}
	}

	public class AmfBody
	{
		public string Target;
		public string Response;
		public object Content;

		public static AmfBody Read(AmfParser parser)
		{
			AmfBody body = new AmfBody();
			body.Target = parser.ReadUtf();
			body.Response = parser.ReadUtf();
			parser.ReadInt32();
			body.Content = parser.ReadAmf0();
			return body;
		}
	}
}
