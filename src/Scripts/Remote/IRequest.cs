/// <summary>
/// Supplies a request's post bytes and URL, then handles its reply.
/// </summary>
public interface IRequest
{
	byte[] parsePostData();
	string prepareURL();
	void parseResponse(byte[] data, string error);
}
