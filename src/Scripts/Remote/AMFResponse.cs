/*
 * Parses a raw AMF reply into its type value, first header and first body, reading the same layout
 * that AMFRequest.parsePostData writes.
 */
using System.IO;
using Amf;

public class AMFResponse {
    protected AmfHeader _header;
    protected AmfBody _body;
    protected int _type;

    public AMFResponse() {}

    public void readData(byte[] data) {
        MemoryStream ms = new MemoryStream(data);
        AmfParser parser = new AmfParser(ms);

        _type            = parser.ReadInt16();
        short headerCount = parser.ReadInt16();
        // Only one header is read even when the count is larger. With a count of zero, _header
        // keeps whatever value it had before.
        if (headerCount>0) {
            _header = AmfHeader.Read(parser);
        }

        short bodyCount = parser.ReadInt16();
        if (bodyCount>0) {
            _body = AmfBody.Read(parser);
        }

        ms.Close();
    }


    public Amf.AmfHeader header{ get{ return _header; } }
    public Amf.AmfBody body   { get { return _body; } }
    public int type           { get { return _type; } }


}
