/*
 * Drives MyAlarmController directly and checks two things: the customer's row, read back through
 * the controller's Get for site 1001, and the user list the gateway itself returns for object 1001
 * through WebGateClient. Each test inserts a fresh customer with its own phone number, so tests
 * never touch each other's users. Put with a role string links or unlinks a customer; Put with a
 * bool switches the panic button.
 */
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
	/// MyAlarm access jobs (PUT api/MyAlarm): MyAlarmController, WebGateHelper and QuariRo.WebApi.WebGate's
	/// WebGateClient against the WebGate and A28 stand-ins. Each test adds its own customer to
	/// site 1001 of a28.data, with no MyAlarm fields yet (as the customer routes create one).
	/// </summary>
	public class MyAlarmWebGateTests
	{
		private const int ObjectNumber = 1001;
		private static readonly Guid Site = new Guid(WebApiHost.Site1001);
		private readonly MyAlarmController _controller = new MyAlarmController();

		public MyAlarmWebGateTests()
		{
			WebApiStandIns.Start();
		}

		private static Guid Customer(string phone)
		{
			var id = Guid.NewGuid();
			// The insert runs under a lock on the object Start returns, as every other access to
			// that data in these tests does.
			lock (WebApiStandIns.Start())
				WebApiStandIns.Start()["ObjCustomer"].Insert(new Dictionary<string, object>
				{
					{ "ObjCustomerGUID", id }, { "ObjectGUID", Site }, { "ObjCustPhone1", phone }
				});
			return id;
		}

		private async Task<QuariRo.WebApi.Models.MyAlarmUserModel> Row(Guid id)
		{
			// Single throws unless exactly one user of the site has this id.
			return (await _controller.Get(Site.ToString())).Single(u => u.CustomerID == id);
		}

		private static async Task<List<GetUserListItem>> GatewayUsers()
		{
			var c = ComplexConfigSingleton.Instance;
			// Asks the gateway itself for the object's users, independent of the row the
			// controller keeps.
			using (var client = new WebGateClient($"https://{c.WebGateURL}/json"))
				return (await client.SendAsync<GetUserListResponse>(new GetUserListRequest(ObjectNumber, c.SecurityCenterID, c.Expires, c.Signature))).response;
		}

		[Fact]
		public async Task Put_Role_LinksTheCustomerOnTheGatewayAndInTheRow()
		{
			var id = Customer("+79990002101");

			await _controller.Put(id, "admin");

			var row = await Row(id);
			Assert.Equal("admin", row.Role);
			var linked = Assert.Single(await GatewayUsers(), u => u.phone_number == "+79990002101");
			Assert.Equal("admin", linked.role);
			// The gateway's user id for this phone must be the one stored in the row.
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
			// After unlinking, the row keeps its gateway id while the gateway drops the user.
			Assert.NotEqual("", row.MyAlarmUserID);
			Assert.DoesNotContain(await GatewayUsers(), u => u.phone_number == "+79990002103");
		}

		[Fact]
		public async Task Put_OtherRoleOfALinkedCustomer_IsRefused()
		{
			var id = Customer("+79990002104");
			await _controller.Put(id, "admin");

			// A linked customer must be unlinked before taking another role. The refusal changes
			// neither the row nor the gateway.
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

			// Panic can only be switched for a linked customer; the refused call leaves it off.
			await Assert.ThrowsAsync<BadRequestException>(() => _controller.Put(id, true));

			Assert.False((await Row(id)).IsPanic);
		}

		[Fact]
		public async Task Put_Role_WithAPhoneFailingTheCheck_IsRefused()
		{
			var id = Customer("89990002107");

			// A phone without a leading + fails the phone check. The customer stays unlinked and
			// nothing reaches the gateway's list.
			var ex = await Assert.ThrowsAsync<BadRequestException>(() => _controller.Put(id, "admin"));

			Assert.Contains("MyAlarmPhone", ex.Message);
			Assert.Equal("unlink", (await Row(id)).Role);
			Assert.DoesNotContain(await GatewayUsers(), u => u.phone_number == "89990002107");
		}
	}
}
