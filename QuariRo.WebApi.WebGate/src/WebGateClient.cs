/*
 * Posts request objects to a gateway over HTTP and returns either the deserialized JSON body or
 * the raw response. Each request type must carry a RequestAttribute whose Uri is appended to the
 * base address, followed by query parameters that WebGateHttpContent builds from the same object.
 * Any answer other than 200 is disposed and turned into an HttpException, with 403 given its own
 * message. One HttpClient serves every call until Dispose releases it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Web.Script.Serialization;
using QuariRo.WebApi.WebGate.Attributes;
using QuariRo.WebApi.WebGate.Requests;
using QuariRo.WebApi.WebGate.Responses;

namespace QuariRo.WebApi.WebGate
{
	public class WebGateClient: IDisposable
	{
		private HttpClient _client = new HttpClient();
		private string _address { get; }

		public WebGateClient(string address)
		{
			_address = address;
		}

		public async Task<TResponse> SendAsync<TResponse>(IRequest data) where TResponse : IResponse
		{
			Type reqType = data.GetType();
			// Only an attribute declared on the runtime type itself counts, because the false flag
			// skips inherited ones.
			RequestAttribute attr = reqType.GetCustomAttributes(typeof(RequestAttribute), false).FirstOrDefault() as RequestAttribute;

			if (attr == null)
			{
				throw new Exception(string.Format("{0} does not contain 'Request' Attribute.", reqType.Name));
			}

			WebGateHttpContent content = new WebGateHttpContent(data);
			// The three parts are joined with no separator, so the address, the attribute's Uri
			// and the params string must already carry any slash or '?' the gateway expects.
			string uri = string.Format("{0}{1}{2}", _address, attr.Uri, content.GetParams());
			HttpResponseMessage response = await _client.PostAsync(uri, content);

			if (response.StatusCode == HttpStatusCode.Forbidden)
			{
				response.Dispose();
				throw new HttpException((int)HttpStatusCode.Forbidden, "No connection to Cloud. Please, restart Security Center.");
			}
			else if (response.StatusCode != HttpStatusCode.OK)
			{
				response.Dispose();
				throw new HttpException((int)response.StatusCode, "Unhandled Application Exception.");
			}

			string resp = await response.Content.ReadAsStringAsync();
			response.Dispose();
			return new JavaScriptSerializer().Deserialize<TResponse>(resp);
		}

		public TResponse Send<TResponse>(IRequest data) where TResponse : IResponse
		{
			// Blocks until the async send completes, so a failure from SendAsync reaches the
			// caller wrapped in an AggregateException.
			return Task.Run(() =>
			{
				return this.SendAsync<TResponse>(data);
			}).Result;
		}

		public async Task<HttpResponseMessage> SendAsync(IRequest data)
		{
			Type reqType = data.GetType();
			RequestAttribute attr = reqType.GetCustomAttributes(typeof(RequestAttribute), false).FirstOrDefault() as RequestAttribute;

			if (attr == null)
			{
				throw new Exception(string.Format("{0} does not contain 'Request' Attribute.", reqType.Name));
			}

			WebGateHttpContent content = new WebGateHttpContent(data);
			string uri = string.Format("{0}{1}{2}", _address, attr.Uri, content.GetParams());
			HttpResponseMessage response = await _client.PostAsync(uri, content);

			if (response.StatusCode == HttpStatusCode.Forbidden)
			{
				response.Dispose();
				throw new HttpException((int)HttpStatusCode.Forbidden, "No connection to Cloud. Please, restart Security Center.");
			}
			else if (response.StatusCode != HttpStatusCode.OK)
			{
				response.Dispose();
				throw new HttpException((int)response.StatusCode, "Unhandled Application Exception.");
			}

			// The caller owns the returned response and must dispose it.
			return response;
		}

		public HttpResponseMessage Send(IRequest data)
		{
			return Task.Run(() =>
			{
				return SendAsync(data);
			}).Result;
		}

		#region IDisposable implementation
		~WebGateClient()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the shared client is released, and only on the Dispose path; the finalizer passes
		/// false and releases nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				_client.Dispose();
			}
		}
		#endregion
	}
}
