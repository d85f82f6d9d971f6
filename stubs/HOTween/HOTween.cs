// Stand-in for HOTween (outside library): the game only imports its namespaces (Tip, TipPrice, FriendsList) and calls nothing,
// so only the namespaces exist here.
namespace Holoville.HOTween
{
	public static class HOTween {}
}

namespace Holoville.HOTween.Plugins
{
	public abstract class ABSTweenPlugin {}
}
