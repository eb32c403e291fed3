// Test helper: the Web API joined as its host joins it (WebApiConfig: attribute routes, DefaultApi,
// the controllers' filters, JSON), served in memory, over the A28 stand-in of WebApiStandIns.
using System;
using System.Configuration;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using Newtonsoft.Json.Linq;
using QuariRo.WebApi;

namespace QuariRo.Tests.WebApi
{
	public static class WebApiHost
	{
		/// <summary>
		/// The ApiKey of ApiSettings in App.config.
		/// </summary>
		public const string Key = "test-key";

		// Sites of a28.data: 1001 with two parts, 1002 without parts, 1003 in alarm.
		public const string Site1001 = "7a0c3e10-2b4d-4c6e-8f10-1a2b3c4d5e10";
		public const string Site1002 = "7d2c1a10-0000-4000-8000-000000001002";
		public const string Site1003 = "7d2c1a10-0000-4000-8000-000000001003";

		private static readonly Lazy<HttpClient> client = new Lazy<HttpClient>(() =>
		{
			WebApiStandIns.Start();
			// Mono's settings provider reads the runner's exe config, not this AppDomain's
			// QuariRo.Tests.dll.config: ApiSettings get their App.config values here.
			var settings = (SettingsBase)typeof(WebApiConfig).Assembly.GetType("QuariRo.WebApi.ApiSettings").GetProperty("Default").GetValue(null);
			foreach (SettingElement s in ((ClientSettingsSection)ConfigurationManager.GetSection("applicationSettings/QuariRo.WebApi.ApiSettings")).Settings)
				settings[s.Name] = Convert.ChangeType(s.Value.ValueXml.InnerText, settings.Properties[s.Name].PropertyType, CultureInfo.InvariantCulture);
			var config = new HttpConfiguration();
			WebApiConfig.Register(config);
			config.EnsureInitialized();
			return new HttpClient(new HttpServer(config)) { BaseAddress = new Uri("http://localhost/") };
		});

		public static HttpResponseMessage Send(HttpMethod method, string path, string json = null, string key = Key)
		{
			var request = new HttpRequestMessage(method, path);
			if (key != null)
				request.Headers.Add("apiKey", key);
			if (json != null)
				request.Content = new StringContent(json, Encoding.UTF8, "application/json");
			return client.Value.SendAsync(request).Result;
		}

		public static JToken Get(string path, string json = null)
		{
			return Send(HttpMethod.Get, path, json).Json();
		}

		public static JToken Json(this HttpResponseMessage response)
		{
			var text = response.Content?.ReadAsStringAsync().Result;
			return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
		}

		/// <summary>
		/// A new site for a test that changes what hangs on it.
		/// </summary>
		public static string NewSite(string name)
		{
			return (string)Send(HttpMethod.Post, "api/Sites", "{\"Name\":\"" + name + "\"}").Json()["Id"];
		}
	}
}
