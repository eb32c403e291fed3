/*
 * Runs each Web API job end to end over HTTP with WebApiHost's Send and Get, and checks the JSON
 * the routes return against data held by WebApiStandIns. Created and Ok assert the status code
 * before parsing the body. AssertGone expects a GET of a deleted item to answer with a JSON null.
 * SiteChild carries the shared create, list, update, get and delete sequence for records that hang
 * on a site, each on a fresh site from NewSite. The remaining tests read fixed data for sites 1001
 * to 1003, alarm 5001, and the event classes and user actions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;
using static QuariRo.Tests.WebApi.WebApiHost;

namespace QuariRo.Tests.WebApi
{
	/// <summary>
	/// One test a job of the Web API, through its routes, controllers and DAOs on the A28 stand-in.
	/// </summary>
	public class WebApiJobTests
	{
		private static JToken Created(string path, string json)
		{
			// POST must answer 201 Created, with the created item as its body.
			var r = Send(HttpMethod.Post, path, json);
			Assert.Equal(HttpStatusCode.Created, r.StatusCode);
			return r.Json();
		}

		private static JToken Ok(HttpMethod method, string path, string json = null)
		{
			var r = Send(method, path, json);
			Assert.Equal(HttpStatusCode.OK, r.StatusCode);
			return r.Json();
		}

		private static void AssertGone(string path)
		{
			// A deleted item reads back as a null token rather than as an error.
			Assert.Equal(JTokenType.Null, Get(path).Type);
		}

		[Fact]
		public void Landing_RedirectsToTheSwaggerUi()
		{
			// key: null sends no API key. The landing page answers without one, while api routes
			// refuse it (see ApiKey_MissingOrWrong_Gives403).
			var r = Send(HttpMethod.Get, "", key: null);

			Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
			// The redirect is an absolute address on the host's own base address.
			Assert.Equal("http://127.0.0.1:8015/swagger/ui/index", r.Headers.Location.ToString());
		}

		[Fact]
		public void ApiKey_MissingOrWrong_Gives403()
		{
			Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "api/EventClasses", key: null).StatusCode);
			Assert.Equal(HttpStatusCode.Forbidden, Send(HttpMethod.Get, "api/EventClasses", key: "wrong").StatusCode);
		}

		[Fact]
		public void Sites_ListGetCreateUpdateDelete()
		{
			var site = Created("api/Sites", "{\"Name\":\"Test cafe\",\"Address\":\"7 Nevsky Ave\"}");
			var id = (string)site["Id"];

			// The list filter is a JSON body on a GET. A lowercase part of the name still finds
			// the site, so the match is case-insensitive and partial.
			Assert.Contains(Get("api/Sites", "{\"Name\":\"test caf\"}"), s => (string)s["Id"] == id);
			// A site can also be fetched by its integer AccountNumber, not only its Guid id.
			Assert.Equal("7 Nevsky Ave", (string)Get("api/Sites/" + (int)site["AccountNumber"])["Address"]);
			// PUT returns the updated item, so its changed field can be checked straight from the
			// answer.
			Assert.Equal("Test cafe 2", (string)Ok(HttpMethod.Put, "api/Sites/" + id, "{\"Name\":\"Test cafe 2\"}")["Name"]);
			Ok(HttpMethod.Delete, "api/Sites/" + id);
			AssertGone("api/Sites/" + id);
		}

		[Fact]
		public void Objects_ListGetCreateUpdateDelete()
		{
			var created = Created("api/Objects", "{\"AccountNumber\":3901,\"Name\":\"Garage\"}");
			var id = (string)created["Id"];

			// ObjectNumber comes back as the string form of AccountNumber.
			Assert.Equal("3901", (string)created["ObjectNumber"]);
			// A page size of 1000 keeps the new object on the one page fetched.
			Assert.Contains(Get("api/Objects?pageSize=1000"), o => (string)o["Id"] == id);
			Assert.Equal(id, (string)Get("api/Objects/3901")["Id"]);
			Assert.Equal("2 Field Ln", (string)Ok(HttpMethod.Put, "api/Objects/" + id, "{\"Address\":\"2 Field Ln\"}")["Address"]);
			Ok(HttpMethod.Delete, "api/Objects/" + id);
			AssertGone("api/Objects/" + id);
		}

		/// <summary>
		/// Create, list, get, update and delete of what hangs on a site; the update body names the site
		/// under siteField.
		/// </summary>
		private static void SiteChild(string controller, string create, string update, string siteField, string field, string updated)
		{
			// Each call makes its own site, so children from different tests never share one.
			var site = NewSite(controller + " test");
			var id = (string)Created($"api/{controller}?siteId={site}", create)["Id"];

			Assert.Contains(Get($"api/{controller}?siteId={site}"), x => (string)x["Id"] == id);
			var body = JObject.Parse(update);
			// The update body must name the site, under a field that differs by controller: siteId
			// for most, ObjectId for ExtFields.
			body[siteField] = site;
			Assert.Equal(updated, (string)Ok(HttpMethod.Put, $"api/{controller}/{id}", body.ToString())[field]);
			// A fresh GET confirms the update was stored, not just echoed.
			Assert.Equal(updated, (string)Get($"api/{controller}/{id}")[field]);
			Ok(HttpMethod.Delete, $"api/{controller}/{id}");
			AssertGone($"api/{controller}/{id}");
		}

		[Fact]
		public void Parts_ListGetCreateUpdateDelete()
		{
			SiteChild("Parts", "{\"PartNumber\":1,\"PartDesc\":\"Hall\"}", "{\"PartDesc\":\"Hall and stairs\"}", "siteId", "PartDesc", "Hall and stairs");
		}

		[Fact]
		public void Zones_ListGetCreateUpdateDelete()
		{
			SiteChild("Zones", "{\"ZoneNumber\":1,\"ZoneDesc\":\"Door\"}", "{\"ZoneDesc\":\"Back door\"}", "siteId", "ZoneDesc", "Back door");
		}

		[Fact]
		public void Customers_ListGetCreateUpdateDelete()
		{
			SiteChild("Customers", "{\"ObjCustName\":\"Maria Orlova\",\"UserNumber\":5}", "{\"ObjCustTitle\":\"Cashier\"}", "siteId", "ObjCustTitle", "Cashier");
		}

		[Fact]
		public void ExtFields_ListGetCreateUpdateDelete()
		{
			SiteChild("ExtFields", "{\"ExtFieldName\":\"Dog\",\"ExtFieldValue\":\"no\"}", "{\"ExtFieldName\":\"Dog\",\"ExtFieldValue\":\"yes\"}", "ObjectId", "ExtFieldValue", "yes");
		}

		[Fact]
		public void ObjCustomers_UnderTheirObject_ListGetCreateUpdateDelete()
		{
			var site = NewSite("ObjCustomers test");
			var created = Created($"api/Objects/{site}/ObjCustomers", "{\"ObjCustName\":\"Pavel Smirnov\"}");
			var id = (string)created["Id"];

			// Items created under an object get a Url on the flat api/ObjCustomers route, which
			// the PUT and DELETE below use.
			Assert.Equal("/api/ObjCustomers/" + id, (string)created["Url"]);
			Assert.Contains(Get($"api/Objects/{site}/ObjCustomers"), x => (string)x["Id"] == id);
			Assert.Equal("9 Lenina St", (string)Ok(HttpMethod.Put, "api/ObjCustomers/" + id, $"{{\"ObjectId\":\"{site}\",\"ObjCustAddress\":\"9 Lenina St\"}}")["ObjCustAddress"]);
			Ok(HttpMethod.Delete, "api/ObjCustomers/" + id);
			AssertGone("api/ObjCustomers/" + id);
		}

		[Fact]
		public void Events_PagedAndOfOneSite()
		{
			// startFrom=2 with pageSize=2 returns RowNumbers 2 and 3, so numbering starts at 1 and
			// startFrom is inclusive.
			var page = Get("api/Events/1001?startFrom=2&pageSize=2");
			Assert.Equal(new long[] { 2, 3 }, page.Select(e => (long)e["RowNumber"]));
			Assert.All(page, e => Assert.Equal(1001, (int)e["AccountNumber"]));

			// Filtering site 1001's events to alarm classes leaves two events, both belonging to
			// alarm 5001.
			var alarms = Get("api/SiteEvents/" + Site1001, "{\"EctAlarm\":true}");
			Assert.Equal(2, alarms.Count());
			Assert.All(alarms, e => Assert.Equal(5001L, (long)e["AlarmIndex"]));
		}

		[Fact]
		public void Alarms_AndTheirActions()
		{
			// Alarms are selected by a yyyyMMddHHmmss date range. By alarmIndex, the answer is one
			// row per user action, in that order.
			Assert.Equal(new long[] { 5001 }, Get("api/Alarms?dateFrom=20261201000000&dateTo=20261201235959").Select(a => (long)a["AlarmIndex"]));
			Assert.Equal(new[] { "Call the customer", "Send a guard team", "Close the alarm" },
				Get("api/Alarms?alarmIndex=5001").Select(a => (string)a["UserActionName"]));
		}

		[Fact]
		public void EventClasses_AndUserActions()
		{
			Assert.Contains(Get("api/EventClasses"), c => (int)c["EventClassID"] == 1 && (string)c["Type"] == "Alarm");
			Assert.Contains(Get("api/UserActions"), a => (int)a["UserActionID"] == 2 && (string)a["Name"] == "Send a guard team");
		}

		[Fact]
		public void MyAlarmSettings_UsersObjectsByPhoneEventClassesAndUserActions()
		{
			var site = NewSite("MyAlarm settings test");
			var customer = System.Guid.NewGuid();
			// The customer goes straight into ObjCustomer, already linked with MyAlarmUserRole 2,
			// which the API reports as role user.
			lock (WebApiStandIns.Start())
				WebApiStandIns.Start()["ObjCustomer"].Insert(new Dictionary<string, object>
				{
					{ "ObjCustomerGUID", customer }, { "ObjectGUID", site }, { "ObjCustPhone1", "+79993900001" },
					{ "MyAlarmUserID", "ma-3901" }, { "MyAlarmUserRole", 2 }, { "MyAlarmPanicEnabled", true }
				});

			Assert.Equal("user", (string)Assert.Single(Get("api/MyAlarm?siteId=" + site))["Role"]);
			Assert.Equal(site, (string)Assert.Single(Get("api/MyAlarm", "{\"Phone\":\"+79993900001\"}"))["ObjectGUID"]);
			// PUT replaces the site's event class list with the JSON array, and GET gives it back
			// in the same order.
			Ok(HttpMethod.Put, "api/MyAlarm/EventClass?siteId=" + site, "[1,5]");
			Assert.Equal(new[] { 1, 5 }, Get("api/MyAlarm/EventClass?siteId=" + site).Select(c => (int)c["EventClassID"]));
			Ok(HttpMethod.Put, "api/MyAlarm/UserAction?siteId=" + site, "[2]");
			Assert.Equal(new[] { 2 }, Get("api/MyAlarm/UserAction?siteId=" + site).Select(a => (int)a["UserActionID"]));
		}

		[Fact]
		public void Neva_MobileUsersUserNameAndSites()
		{
			Assert.Contains(Get("api/Neva/MobileUsers?pageSize=200"), u => (string)u["Phone"] == "+79991110001" && (string)u["FIO"] == "Ivan Petrov");
			Assert.Equal("Ivan Petrov", (string)Get("api/Neva/MobileUser", "{\"Phone\":\"+79991110001\"}")["FIO"]);
			// The phone's user sees sites 1001 and 1002, in that order.
			Assert.Equal(new[] { 1001, 1002 }, Get("api/Neva", "{\"Phone\":\"+79991110001\"}").Select(s => (int)s["AccountNumber"]));
		}

		[Fact]
		public void CheckPanic_StartAndResult()
		{
			var site = NewSite("Check panic test");

			// Starting a check answers 200 with a CheckPanicId. A second start for the same site
			// while the first runs also answers 200, with a different Description.
			var start = Ok(HttpMethod.Post, $"api/CheckPanic?siteId={site}&checkInterval=30");
			Assert.Equal("success", (string)start["Description"]);
			Assert.Equal("in progress", (string)Get("api/CheckPanic?checkPanicId=" + start["CheckPanicId"])["Description"]);
			Assert.Equal("already runnig", (string)Ok(HttpMethod.Post, $"api/CheckPanic?siteId={site}")["Description"]);
		}

		[Fact]
		public void SiteSchedule_GetSetDelete()
		{
			var site = NewSite("Schedule test");
			// A site with no schedule still returns an object, with an empty Intervals list.
			Assert.Empty(Get("api/SiteSchedule?siteId=" + site)["Intervals"]);

			// The intervals use whole half-hours and a deviation that is a multiple of 5, so they
			// pass the checks exercised in WebApiRuleTests.
			var set = Created("api/SiteSchedule?siteId=" + site,
				"{\"ArmSchedule_EarlyArm\":true,\"ArmSchedule_Deviation\":15,\"Intervals\":[{\"DayNumber\":1,\"StartDT\":\"08:00:00\",\"StopDT\":\"12:00:00\"},{\"DayNumber\":6,\"StartDT\":\"10:00:00\",\"StopDT\":\"23:59:59\"}]}");
			Assert.Equal(2, set["Intervals"].Count());
			var stored = Get("api/SiteSchedule?siteId=" + site);
			Assert.Equal(15, (int)stored["ArmSchedule_Deviation"]);
			// Stored intervals keep their order, and 23:59:59 is accepted as a stop time.
			Assert.Equal("23:59:59", (string)stored["Intervals"][1]["StopDT"]);

			// DELETE resets the schedule to empty intervals and EarlyArm false; the GET still
			// answers with a schedule object.
			Ok(HttpMethod.Delete, "api/SiteSchedule?siteId=" + site);
			var deleted = Get("api/SiteSchedule?siteId=" + site);
			Assert.Empty(deleted["Intervals"]);
			Assert.False((bool)deleted["ArmSchedule_EarlyArm"]);
		}
	}
}
