// Stand-in for PlayMaker's HutongGames.Extensions namespace: GetChildCount imports it and calls none of its helpers.
namespace HutongGames.Extensions
{
    public static class RectExtensions { }
}
