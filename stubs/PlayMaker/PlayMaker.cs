// Stand-in for PlayMaker, written for this project: the scripts import HutongGames.PlayMaker but use
// nothing from it, so only the namespace is needed (a namespace exists only if it holds a type).
namespace HutongGames.PlayMaker {
	internal static class NamespacePlaceholder {}
}
