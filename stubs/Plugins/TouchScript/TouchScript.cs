// Stand-in for TouchScript: GetFullVersionButton only imports its namespace and calls none of it, so the namespace alone is declared.
namespace TouchScript
{
}
