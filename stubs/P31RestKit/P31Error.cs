// Stand-in for Prime31's P31Error (outside library, P31RestKit): the error that failure events carry.
namespace Prime31
{
	public class P31Error
	{
		public string message;
	}
}
