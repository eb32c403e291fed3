using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuariRo.WebApi.Controllers;
using QuariRo.WebApi.Exceptions;
using QuariRo.WebApi.Utils;
using QuariRo.WebApi.WebGate;
using QuariRo.WebApi.WebGate.Requests;
using QuariRo.WebApi.WebGate.Responses;
using Xunit;

namespace QuariRo.Tests.WebApi
{
	/// <summary>
	/// MyAlarm access jobs (PUT api/MyAlarm): MyAlarmController, WebGateHelper and 009's
	/// WebGateClient against the WebGate and A28 stand-ins. Each test adds its own customer.
	/// </summary>
	public class MyAlarmWebGateTests
	{
		private const int ObjectNumber = 2001;
		private static readonly Guid Site = new Guid("5D1E0000-0000-4000-8000-000000002001");
		private static int _nextCustId = 2100;
		private readonly MyAlarmController _controller = new MyAlarmController();

		public MyAlarmWebGateTests()
		{
			WebApiStandIns.Start();
		}

		private static Guid Customer(string phone)
		{
			var id = Guid.NewGuid();
			WebApiStandIns.Start()["MyAlarmObjCust"].Insert(new Dictionary<string, object>
			{
				{ "ObjCustGUID", id }, { "ObjCustID", _nextCustId++ }, { "ObjectGUID", Site }, { "ObjectNumber", ObjectNumber.ToString() },
				{ "MobilePhone", phone }, { "MyAlarmUserID", "" }, { "MyAlarmUserPhone", phone }, { "MyAlarmUserRole", 0 }, { "MyAlarmPanicEnabled", false }
			});
			return id;
		}

		private async Task<QuariRo.WebApi.Models.MyAlarmUserModel> Row(Guid id)
		{
			return (await _controller.Get(Site.ToString())).Single(u => u.CustomerID == id);
		}

		private static async Task<List<GetUserListItem>> GatewayUsers()
		{
			var c = ComplexConfigSingleton.Instance;
			using (var client = new WebGateClient($"https://{c.WebGateURL}/json"))
				return (await client.SendAsync<GetUserListResponse>(new GetUserListRequest(ObjectNumber, c.SecurityCenterID, c.Expires, c.Signature))).response;
		}

		[Theory]
		[InlineData("admin", "+79990002101")]
		[InlineData("user", "+79990002102")]
		public async Task Put_Role_LinksTheCustomerOnTheGatewayAndInTheRow(string role, string phone)
		{
			var id = Customer(phone);

			await _controller.Put(id, role);

			var row = await Row(id);
			Assert.Equal(role, row.Role);
			var linked = Assert.Single(await GatewayUsers(), u => u.phone_number == phone);
			Assert.Equal(role, linked.role);
			Assert.Equal(linked.myalarm_user_id, row.MyAlarmUserID);
		}

		[Fact]
		public async Task Put_Unlink_RemovesTheLinkAndKeepsTheGatewayId()
		{
			var id = Customer("+79990002103");
			await _controller.Put(id, "admin");

			await _controller.Put(id, "unlink");

			var row = await Row(id);
			Assert.Equal("unlink", row.Role);
			Assert.NotEqual("", row.MyAlarmUserID);
			Assert.DoesNotContain(await GatewayUsers(), u => u.phone_number == "+79990002103");
		}

		[Fact]
		public async Task Put_OtherRoleOfALinkedCustomer_IsRefused()
		{
			var id = Customer("+79990002104");
			await _controller.Put(id, "admin");

			var ex = await Assert.ThrowsAsync<BadRequestException>(() => _controller.Put(id, "user"));

			Assert.Contains("unlink", ex.Message);
			Assert.Equal("admin", (await Row(id)).Role);
			Assert.Equal("admin", Assert.Single(await GatewayUsers(), u => u.phone_number == "+79990002104").role);
		}

		[Fact]
		public async Task Put_IsPanic_SwitchesTheButtonOnAndOff()
		{
			var id = Customer("+79990002105");
			await _controller.Put(id, "user");

			await _controller.Put(id, true);
			Assert.True((await Row(id)).IsPanic);

			await _controller.Put(id, false);
			Assert.False((await Row(id)).IsPanic);
		}

		[Fact]
		public async Task Put_IsPanic_ForAnUnlinkedCustomer_IsRefused()
		{
			var id = Customer("+79990002106");

			await Assert.ThrowsAsync<BadRequestException>(() => _controller.Put(id, true));

			Assert.False((await Row(id)).IsPanic);
		}

		[Fact]
		public async Task Put_Role_WithAPhoneFailingTheCheck_IsRefused()
		{
			var id = Customer("89990002107");

			var ex = await Assert.ThrowsAsync<BadRequestException>(() => _controller.Put(id, "admin"));

			Assert.Contains("MyAlarmPhone", ex.Message);
			Assert.Equal("unlink", (await Row(id)).Role);
			Assert.DoesNotContain(await GatewayUsers(), u => u.phone_number == "89990002107");
		}
	}
}
