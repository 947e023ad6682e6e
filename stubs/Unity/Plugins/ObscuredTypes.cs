// Stand-in for CodeStage Anti-Cheat's obscured types: the game only imports the namespace
// (GlobalConsts.cs, House_Panel_Mix.cs) and calls none of its types. A namespace reaches another
// assembly only through a type in it, so it holds one empty internal class.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    static class NamespaceHolder { }
}
