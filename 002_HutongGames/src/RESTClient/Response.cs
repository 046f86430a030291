/*
 * Wraps the outcome of a web-service call: status code, error flag and message, URL, raw text
 * content and its size, and for the generic forms a typed result. The constructor chosen fixes
 * IsError. The status-only one derives it from the code, while the others set it by which overload
 * is called. NestedResults holds a paged list as a count plus an array, and reports the names of
 * those two fields as strings.
 */
using System.Net;

namespace RESTClient
{
	#region Response Base
	public abstract class Response
	{
		protected Response(HttpStatusCode statusCode)
		{
			StatusCode = statusCode;
			// Only 2xx counts as success: 204 gives false, while 199 or 301 gives true.
			IsError = (int)statusCode < 200 || (int)statusCode >= 300;
		}

		/// <summary>
		/// Success overload: IsError is false whatever the status code, so a 404 passed here still
		/// reads as success.
		/// </summary>
		protected Response(HttpStatusCode statusCode, string url, string text, int size)
		{
			IsError = false;
			Url = url;
			ErrorMessage = null;
			StatusCode = statusCode;
			Content = text;
			Size = size;
		}

		/// <summary>
		/// The leading error string selects this overload, and IsError is always true, even for a
		/// 200 status.
		/// </summary>
		protected Response(string error, HttpStatusCode statusCode, string url, string text, int size)
		{
			IsError = true;
			Url = url;
			ErrorMessage = error;
			StatusCode = statusCode;
			Content = text;
			Size = size;
		}

		public bool IsError { get; set; }
		public string ErrorMessage { get; set; }
		public string Url { get; set; }
		public HttpStatusCode StatusCode { get; set; }
		public string Content { get; set; }
		public int Size { get; set; }
	}
	#endregion
	#region Normal Responses
	public sealed class RestResponse : Response
	{
		public RestResponse(HttpStatusCode statusCode, string url, string text, int size) : base(statusCode, url, text, size)
		{
		}

		public RestResponse(string error, HttpStatusCode statusCode, string url, string text, int size) : base(error, statusCode, url, text, size)
		{
		}
	}
	public sealed class RestResponse<T> : Response, IRestResponse<T>
	{
		public RestResponse(HttpStatusCode statusCode, string url, string text, T data, int size) : base(statusCode, url, text, size)
		{
			Data = data;
		}
		/// <summary>
		/// Leaves Data at the default of T, which is null for reference types.
		/// </summary>
		public RestResponse(HttpStatusCode statusCode, string url, string text, int size) : base(statusCode, url, text, size)
		{
		}

		public RestResponse(string error, HttpStatusCode statusCode, string url, string text, int size) : base(error, statusCode, url, text, size)
		{
		}

		public T Data { get; set; }
	}
	#endregion

	#region Rest Results -- Used for synchronized operations
	/// <summary>
	/// Built from a status code only, so IsError follows the 2xx rule and Url, Content and
	/// ErrorMessage stay null.
	/// </summary>
	internal sealed class RestResult<T> : Response
	{
		public RestResult(HttpStatusCode statusCode) : base(statusCode)
		{
		}

		public T AnObject { get; set; }
		public T[] AnArrayOfObjects { get; set; }
	}

	internal sealed class RestResult : Response
	{
		public RestResult(HttpStatusCode statusCode) : base(statusCode)
		{
		}
	}
	#endregion

	#region Nested Results
	/// <summary>
	/// Nothing ties count to results, so count can differ from results.Length.
	/// </summary>
	[System.Serializable]
	public sealed class NestedResults<T> : INestedResults<T>
	{
		public uint count;
		public T[] results;

		public NestedResults() { }

		public void SetArray(T[] array)
		{
			results = array;
		}

		public void SetCount(uint count)
		{
			this.count = count;
		}

		/// <summary>
		/// These strings name the fields declared above, so a rename must change both together.
		/// </summary>
		public string GetArrayField()
		{
			return "results";
		}

		public string GetCountField()
		{
			return "count";
		}
	}
	#endregion
}
