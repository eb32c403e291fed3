/*
 * Checks the Web API's validation and error answers over HTTP. BadRequest asserts a 400 and
 * returns its JSON, whose Message and sometimes Code are compared. ArmDisarmTests covers arm and
 * disarm requests queued as CMLCommand rows. There, Answer is started before the request: it polls
 * the table for the device's queued row and marks it received with a chosen result, and the test
 * waits for that task after the response.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using static QuariRo.Tests.WebApi.WebApiHost;

namespace QuariRo.Tests.WebApi
{
	/// <summary>
	/// The Web API's checks and how errors become answers: IValidationError exceptions (with the
	/// procedure's or device's code) give 400 with their message, other exceptions 500.
	/// </summary>
	public class WebApiRuleTests
	{
		private static JToken BadRequest(HttpMethod method, string path, string json = null)
		{
			var r = Send(method, path, json);
			Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
			return r.Json();
		}

		/// <summary>
		/// Each schedule breaks one rule: a deviation not a multiple of 5, a deviation over 30, a
		/// start after its stop, day 8, two intervals on one day that touch at 09:00 (counted as an
		/// intersection), and a start not on a half hour.
		/// </summary>
		[Theory]
		[InlineData("{\"ArmSchedule_Deviation\":12,\"Intervals\":[]}", "multiple of 5")]
		[InlineData("{\"ArmSchedule_Deviation\":35,\"Intervals\":[]}", "between 0 and 30")]
		[InlineData("{\"Intervals\":[{\"DayNumber\":2,\"StartDT\":\"09:00:00\",\"StopDT\":\"08:00:00\"}]}", "StartDT couldn't be less or equal")]
		[InlineData("{\"Intervals\":[{\"DayNumber\":8,\"StartDT\":\"08:00:00\",\"StopDT\":\"09:00:00\"}]}", "DayNumber")]
		[InlineData("{\"Intervals\":[{\"DayNumber\":2,\"StartDT\":\"08:00:00\",\"StopDT\":\"09:00:00\"},{\"DayNumber\":2,\"StartDT\":\"09:00:00\",\"StopDT\":\"10:00:00\"}]}", "Intersection")]
		[InlineData("{\"Intervals\":[{\"DayNumber\":2,\"StartDT\":\"08:15:00\",\"StopDT\":\"09:00:00\"}]}", "multiple of 30 minutes")]
		public void SiteSchedule_InvalidSchedule_Is400AndNothingIsStored(string schedule, string message)
		{
			Assert.Contains(message, (string)BadRequest(HttpMethod.Post, "api/SiteSchedule?siteId=" + Site1001, schedule)["Message"]);

			// Site 1001's stored deviation stays 10 after every refused POST, so nothing is
			// written when validation fails.
			Assert.Equal(10, (int)Get("api/SiteSchedule?siteId=" + Site1001)["ArmSchedule_Deviation"]);
		}

		[Fact]
		public void MissingBody_Is400NoData()
		{
			// A POST with no body at all is refused before the controller's work.
			Assert.Equal("No data in the request body.", (string)BadRequest(HttpMethod.Post, "api/Parts?siteId=" + Site1001)["Message"]);
		}

		[Fact]
		public void IdThatIsNoGuid_Is400()
		{
			// Zone ids must be Guids, while site ids may be a Guid or an Int32, so the two
			// messages differ.
			Assert.Contains("not in the format GUID", (string)BadRequest(HttpMethod.Get, "api/Zones/zone-1")["Message"]);
			Assert.Contains("GUID/Int32", (string)BadRequest(HttpMethod.Get, "api/Sites/12ab")["Message"]);
		}

		[Fact]
		public void ProcedureErrorCode_Is400WithItsMessageAndCode()
		{
			// Account number 1002 already belongs to a site. The procedure's error code 2 is
			// passed through in Code.
			var error = BadRequest(HttpMethod.Post, "api/Objects", "{\"AccountNumber\":1002,\"Name\":\"Second shop\"}");

			Assert.Equal("Object number 1002 already exists.", (string)error["Message"]);
			Assert.Equal(2, (int)error["Code"]);
		}

		[Fact]
		public void SiteWithNegativeContractPrice_Is400()
		{
			// The negative price message is matched by a word of its Russian text. Both POST and
			// PUT refuse the price.
			Assert.Contains("отрицательным", (string)BadRequest(HttpMethod.Post, "api/Sites", "{\"Name\":\"Debtor\",\"ContractPrice\":-1}")["Message"]);
			BadRequest(HttpMethod.Put, "api/Sites/" + Site1002, "{\"Name\":\"Debtor\",\"ContractPrice\":-1}");
		}

		[Fact]
		public void SiteCreate_RoundsMoneyAndDropsAnUnknownDebtInformLevel()
		{
			// The status is not checked; the site is read back by its id.
			var id = (string)Send(HttpMethod.Post, "api/Sites", "{\"Name\":\"Rounding\",\"ContractPrice\":10.125,\"DebtInformLevel\":9}").Json()["Id"];

			var site = Get("api/Sites/" + id);
			// 10.125 is stored as 10.13, so the midpoint rounds away from zero; rounding to even
			// would give 10.12.
			Assert.Equal(10.13m, (decimal)site["ContractPrice"]);
			// DebtInformLevel 9 is not accepted and is stored as -1.
			Assert.Equal(-1, (int)site["DebtInformLevel"]);
		}

		[Fact]
		public void Lists_LeaveOutSitesWithANumberThatIsNotDecimal()
		{
			// A site whose number is not decimal is left out of the list instead of failing the
			// whole list.
			Assert.DoesNotContain(Get("api/Objects?pageSize=1000"), o => (string)o["Name"] == "Kiosk with a hex number");
		}

		[Fact]
		public void Neva_PhoneNotPlusAndDigits_Is400()
		{
			// Phones must be + followed by digits. A GET to api/Neva with no Phone body is also
			// refused.
			Assert.Contains("Phone is not valid", (string)BadRequest(HttpMethod.Get, "api/Neva/MobileUser", "{\"Phone\":\"89991110001\"}")["Message"]);
			BadRequest(HttpMethod.Get, "api/Neva");
		}

		[Fact]
		public void Alarms_DateFromNotInTheFormat_Is400()
		{
			Assert.Contains("yyyyMMddHHmmss", (string)BadRequest(HttpMethod.Get, "api/Alarms?dateFrom=2026-12-01")["Message"]);
		}

		[Fact]
		public void EmptyResultWhereTheProcedureMustFindRows_Is400NotFound()
		{
			// Site 1003 has no events. Where the procedure must find rows, an empty result becomes
			// a 400 Not found rather than an empty list.
			Assert.Equal("Not found.", (string)BadRequest(HttpMethod.Get, "api/SiteEvents/" + Site1003)["Message"]);
		}

		[Fact]
		public void CheckPanic_IntervalOutside30To180_IsRefused()
		{
			// checkInterval 20 is below the allowed 30 to 180. The refusal is read from
			// Description, and the status code is not checked.
			Assert.Equal("invalid checkInterval value", (string)Send(HttpMethod.Post, $"api/CheckPanic?siteId={Site1002}&checkInterval=20").Json()["Description"]);
		}

		[Fact]
		public void CheckPanic_SiteInAlarmAndUnknownCheck()
		{
			// Site 1003 is in alarm, so a check is refused there. A random check id answers not
			// found.
			Assert.Equal("has alarm", (string)Send(HttpMethod.Post, "api/CheckPanic?siteId=" + Site1003).Json()["Description"]);
			Assert.Equal("not found", (string)Get("api/CheckPanic?checkPanicId=" + Guid.NewGuid())["Description"]);
		}
	}

	/// <summary>
	/// Arm/disarm through the CML command queue. The queue rows a test waits for are answered here
	/// as the CML service would (state Received with the device's result), or not at all.
	/// </summary>
	public class ArmDisarmTests
	{
		/// <summary>
		/// Guid of partition 2 of site 1001.
		/// </summary>
		private const string Part2Of1001 = "5a000000-0000-4000-8000-000000000002";

		/// <summary>
		/// Plays the CML service for one command of the device: marks it Received with the result.
		/// </summary>
		private static Task Answer(string deviceIdc, int result)
		{
			// Polls at most 100 × 50 ms = 5 s for the device's row in QueueState 1. When found, it
			// sets the result, QueueState 4 and UpdateDT under the database lock. If no row
			// appears in that time, the task ends without answering.
			var db = WebApiStandIns.Start();
			return Task.Run(() =>
			{
				for (var i = 0; i < 100; i++)
				{
					lock (db)
					{
						var row = db["CMLCommand"].Where("DeviceIDC", deviceIdc).FirstOrDefault(r => (int)r["QueueState"] == 1);
						if (row != null)
						{
							row["CommandResult"] = result;
							row["QueueState"] = 4;
							row["UpdateDT"] = DateTime.Now;
							return;
						}
					}
					Thread.Sleep(50);
				}
			});
		}

		[Fact]
		public void ArmSite_WithoutTheCmlService_IsDeviceNotConnected()
		{
			// No Answer runs for this device, so the request fails as not connected with Code 1.
			// No command row remains for the device afterward.
			var r = Send(HttpMethod.Post, "api/Sites/Arm?id=" + Site1002);

			Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
			Assert.Equal("Device is not connected", (string)r.Json()["Message"]);
			Assert.Equal(1, (int)r.Json()["Code"]);
			Assert.Empty(WebApiStandIns.Start()["CMLCommand"].Where("DeviceIDC", "0000000000000000000A1002"));
		}

		[Fact]
		public void ArmSite_WithParts_IsRefused()
		{
			Assert.Equal("Object has parts", (string)Send(HttpMethod.Post, "api/Sites/Arm?id=" + Site1001).Json()["Message"]);
		}

		/// <summary>
		/// Device results 2, 5 and 7 become 400 answers with codes 4, 7 and 9 and their own
		/// messages.
		/// </summary>
		[Theory]
		[InlineData(2, "The partition is already armed/disarmed", 4)]
		[InlineData(5, "Incorrect code", 7)]
		[InlineData(7, "The site has more than a one partition", 9)]
		public void ArmPart_DeviceResult_IsMappedTo400WithItsCode(int result, string message, int code)
		{
			// Answer starts before the request so it can mark the row while the request waits for
			// the device.
			var answered = Answer("0000000000000000000A1001", result);

			var r = Send(HttpMethod.Post, $"api/Parts/Arm?id={Part2Of1001}&code=1234");

			// Waiting makes sure the polling task has finished before the test ends.
			answered.Wait();
			Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
			Assert.Equal(message, (string)r.Json()["Message"]);
			Assert.Equal(code, (int)r.Json()["Code"]);
		}

		[Fact]
		public void DisarmPart_DeviceResultOk_Is200()
		{
			var answered = Answer("0000000000000000000A1001", 0);

			// Result 0 is success and gives 200.
			var r = Send(HttpMethod.Post, "api/Parts/Disarm?id=" + Part2Of1001);

			answered.Wait();
			Assert.Equal(HttpStatusCode.OK, r.StatusCode);
		}

		[Fact]
		public void DisarmSite_UnknownDeviceResult_Is400()
		{
			var answered = Answer("0000000000000000000A1002", 9);

			var r = Send(HttpMethod.Post, "api/Sites/Disarm?id=" + Site1002);

			answered.Wait();
			Assert.Equal(HttpStatusCode.BadRequest, r.StatusCode);
			// Result 9 has no message of its own, so the answer names the raw code.
			Assert.Equal("Unknown result, resultCode = 9", (string)r.Json()["Message"]);
		}
	}
}
