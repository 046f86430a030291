// The maker's app-wide configuration constants.
public static class AppConfig
{
	/// <summary>
	/// Shader properties that take a texture's separate alpha texture (as with ETC1 compression), in the order
	/// they are tried.
	/// </summary>
	public static readonly string[] propAlphaTextureInShader = { "_AlphaTex" };
}
