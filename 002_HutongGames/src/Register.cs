/// <summary>
/// Letter case choice; Uppercase is 0 and therefore the default.
/// </summary>
public enum Register
{
	Uppercase,
	Lowercase
}
