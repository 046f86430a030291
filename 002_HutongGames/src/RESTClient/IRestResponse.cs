/*
 * Read-only response view: error flag and message, URL, status code, raw content, typed Data and
 * int Size.
 */
using System.Net;

namespace RESTClient
{
	public interface IRestResponse<T>
	{
		bool IsError { get; }

		string ErrorMessage { get; }

		string Url { get; }

		HttpStatusCode StatusCode { get; }

		string Content { get; }

		T Data { get; }

		int Size { get; }
	}

}
