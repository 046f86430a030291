/*
 * GET is 0, so an unset Method means GET.
 */
namespace RESTClient
{
	public enum Method
	{
		GET,
		POST,
		PATCH,
		DELETE,
		PUT
	}

}
