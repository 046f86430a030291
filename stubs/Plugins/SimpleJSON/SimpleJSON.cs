// Stand-in for SimpleJSON: InAppProducts only imports its namespace and calls none of it, so the namespace alone is declared.
namespace SimpleJSON
{
}
