// Stand-in for Prime31's HTTPVerb (outside library, P31RestKit): the method of a graph request.
namespace Prime31
{
	public enum HTTPVerb { GET, POST }
}
