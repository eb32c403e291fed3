/*
 * Drives the config tool's forms through the helpers imported from ConfigToolUi. Each test builds
 * a form and runs the interaction inside Run, reading controls and private fields by name through
 * Field and firing private event handlers through Click. It then checks the sources stored in the
 * database through EventSourceDBWorker and the message texts collected in Boxes. Sources a test
 * inserts use their own names and ports and are removed in finally with Delete, so other tests'
 * lists and port checks never see them. Many of the expected texts are the tool's Russian messages
 * and must match exactly, line breaks included.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuariRo.Common.AndromedaConfig;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using QuariRo.Common.EventSources.Configurations.TransportProtocol;
using QuariRo.Common.EventSources.DB;
using QuariRo.Common.Logging;
using QuariRo.Common.WindowsServiceConfig;
using Xunit;
using static QuariRo.Tests.ConfigTool.ConfigToolUi;

namespace QuariRo.Tests.ConfigTool
{
	/// <summary>
	/// The config tool's jobs, driven through its forms against the A28 stand-in. Needs a display.
	/// </summary>
	public class ConfigToolJobTests
	{
		public ConfigToolJobTests()
		{
			// xUnit builds a new instance for every test, so Start runs before each one.
			A28StandIn.Start();
		}

		[Fact]
		public void Start_WithoutRunArgument_ShowsTheErrorAndEnds()
		{
			// Program.Main is not public, so it is found and invoked by reflection, with an empty
			// argument array.
			var main = typeof(frmMain).Assembly.GetType("QuariRo.Common.WindowsServiceConfig.Program")
				.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);

			Run(() => main.Invoke(null, new object[] { new string[0] }));

			// Exactly one message is expected, and it must mention WindowsServiceConfig.cmd.
			var box = Assert.Single(Boxes);
			Assert.StartsWith("Ошибка запуска: ", box);
			Assert.Contains("WindowsServiceConfig.cmd", box);
		}

		[Fact]
		public void MainForm_ListsTheSourcesWithDetailsAndWarnsOfAPortConflict()
		{
			var cml = EventSourceType.CmlEventSourceType;
			// Two enabled sources on port 7601 make the main form warn of a conflict.
			foreach (var name in new[] { "Conflict A", "Conflict B" })
				EventSourceDBWorker.ModifyEventSourceConfig(new CmlEventSourceConfig(cml) { Name = name, Port = 7601, Enabled = true }, DbOperation.Insert, cml);
			string titles = null, details = null;
			try
			{
				Run(() =>
				{
					using (var main = new frmMain())
					{
						main.Show();
						// Titles are joined with commas, and the assert wraps them in commas too,
						// so Contains proves Conflict A is directly followed by Conflict B in the
						// grid.
						titles = string.Join(",", Rows(main).Select(r => r.Title));
						Select(main, "Conflict B");
						details = Field<Label>(main, "lblNetworkInterfaceValue").Text + " " + Field<Label>(main, "lblInternalNumberValue").Text;
					}
				});
			}
			finally
			{
				// Removes every CML source on 7601, whatever the form did.
				EventSourceDBWorker.GetCMLEventSourceConfigs().Where(c => c.Port == 7601).ToList().ForEach(Delete);
			}

			Assert.Contains(",Conflict A,Conflict B,", "," + titles + ",");
			Assert.Equal("0.0.0.0:7601 9000", details);
			// The single box names A as the source and B as the one sharing its port.
			Assert.Equal("Внимание: Источник событий Conflict A (0.0.0.0:7601) использует тот же сетевой порт, что и:" + Environment.NewLine + "Conflict B (0.0.0.0:7601)", Assert.Single(Boxes));
		}

		[Fact]
		public void CmlEditor_AddsAndEditsACmlSource()
		{
			CmlEventSourceConfig stored = null;
			frmEditConfigCmlJupiter added = null, edited = null;
			try
			{
				// Only the title, port and enabled flag are set, so the assert below shows
				// CryptoMethod 1 and PingInterval 90 come from the defaults.
				added = new frmEditConfigCmlJupiter { Config = new CmlEventSourceConfig(EventSourceType.CmlEventSourceType), ExistingSourceConfigs = AllConfigs() };
				Run(() => EditAndSave(added, f =>
				{
					Field<TextBox>(f, "tbTitle").Text = "CML by editor";
					Field<NumericUpDown>(f, "numPort").Value = 7611;
					Field<CheckBox>(f, "chkEnabled").Checked = true;
				}));
				stored = EventSourceDBWorker.GetCMLEventSourceConfigs().Single(c => c.Name == "CML by editor");
				Assert.Equal(new object[] { 7611, 1u, 90u, true }, new object[] { stored.Port, stored.CryptoMethod, stored.PingInterval, stored.Enabled });

				// The stored config is edited, so the second save updates that same source and
				// Single still finds exactly one.
				edited = new frmEditConfigCmlJupiter { Config = stored, ExistingSourceConfigs = AllConfigs() };
				Run(() => EditAndSave(edited, f =>
				{
					Field<NumericUpDown>(f, "numPort").Value = 7612;
					Field<NumericUpDown>(f, "numPingInterval").Value = 60;
				}));
				stored = EventSourceDBWorker.GetCMLEventSourceConfigs().Single(c => c.Name == "CML by editor");
			}
			finally
			{
				Delete(stored);
			}

			Assert.Equal(new object[] { 7612, 60u }, new object[] { stored.Port, stored.PingInterval });
			// Both the insert and the update must set the restart flag.
			Assert.True(added.ServicesWillRestarted);
			Assert.True(edited.ServicesWillRestarted);
			// No message at all: neither save met a port conflict or a warning.
			Assert.Empty(Boxes);
		}

		[Fact]
		public void NemanEditor_AddsAndEditsANemanSource()
		{
			NemanEventSourceConfig stored = null;
			frmEditConfigNeman added = null, edited = null;
			try
			{
				added = new frmEditConfigNeman { Config = new NemanEventSourceConfig(EventSourceType.NemanEventSourceType), ExistingSourceConfigs = AllConfigs() };
				Run(() => EditAndSave(added, f =>
				{
					Field<TextBox>(f, "tbTitle").Text = "Neman by editor";
					Field<NumericUpDown>(f, "numPort").Value = 7613;
					// The server id is typed as text and read back as a number.
					Field<TextBox>(f, "tbServerId").Text = "1234567";
					Field<CheckBox>(f, "chkEnabled").Checked = true;
				}));
				stored = EventSourceDBWorker.GetNemanEventSourceConfigs().Single(c => c.Name == "Neman by editor");
				Assert.Equal(new object[] { 7613, 1234567, true }, new object[] { stored.Port, stored.ServerId, stored.Enabled });

				edited = new frmEditConfigNeman { Config = stored, ExistingSourceConfigs = AllConfigs() };
				Run(() => EditAndSave(edited, f =>
				{
					Field<NumericUpDown>(f, "numPort").Value = 7614;
					Field<TextBox>(f, "tbServerId").Text = "7654321";
				}));
				stored = EventSourceDBWorker.GetNemanEventSourceConfigs().Single(c => c.Name == "Neman by editor");
			}
			finally
			{
				Delete(stored);
			}

			Assert.Equal(new object[] { 7614, 7654321 }, new object[] { stored.Port, stored.ServerId });
			Assert.True(added.ServicesRestartRequired);
			Assert.True(edited.ServicesRestartRequired);
		}

		[Fact]
		public void BarrierEditor_WarnsOfTheHaspKeyAndStoresComThenTcp()
		{
			BarrierEventSourceConfig stored = null;
			var boxes = new List<string>();
			try
			{
				Run(() => EditAndSave(new frmEditConfigBarrier { Config = new BarrierEventSourceConfig(EventSourceType.BarrierEventSourceType), ExistingSourceConfigs = AllConfigs() }, f =>
				{
					Field<TextBox>(f, "tbTitle").Text = "Barrier by editor";
					// Only a COM number is set, so the first save stores UseComPort 1, ComNumber 4
					// and the default Port 1.
					Field<NumericUpDown>(f, "numComNumber").Value = 4;
					Field<CheckBox>(f, "chkEnabled").Checked = true;
				}));
				// Boxes holds only the latest Run's messages, so it is copied after each Run to
				// count both saves together.
				boxes.AddRange(Boxes);
				stored = EventSourceDBWorker.GetBarrierEventSourceConfigs().Single();
				Assert.Equal(new object[] { "Barrier by editor", 1u, 4u, 1 }, new object[] { stored.Name, stored.UseComPort, stored.ComNumber, stored.Port });

				Run(() => EditAndSave(new frmEditConfigBarrier { Config = stored, ExistingSourceConfigs = AllConfigs() }, f =>
				{
					// Index 1 of the input channel box switches to TCP, stored as UseComPort 0
					// together with the new port.
					Field<ComboBox>(f, "cbInpChannel").SelectedIndex = 1;
					Field<NumericUpDown>(f, "numPort").Value = 7615;
				}));
				boxes.AddRange(Boxes);
				stored = EventSourceDBWorker.GetBarrierEventSourceConfigs().Single();
			}
			finally
			{
				Delete(stored);
			}

			Assert.Equal(new object[] { 0u, 7615 }, new object[] { stored.UseComPort, stored.Port });
			// The HASP warning appears on each of the two saves.
			Assert.Equal(2, boxes.Count(b => b.StartsWith("Внимание: Источник событий \"Барьер\" работает только с ключом защиты HASP")));
		}

		[Fact]
		public void CommonEditor_AddsAnLlr8000SourceOverTcpAndEditsItOverCom()
		{
			CommonEventSourceConfig stored = null;
			string comPort = null;
			try
			{
				Run(() => EditAndSave(new frmEditConfigCommon { Config = new CommonEventSourceConfig(), ExistingSourceConfigs = AllConfigs() }, f =>
				{
					Field<TextBox>(f, "tbTitle").Text = "LLR8000 by editor";
					// Only the TCP port is set, and the source is stored with a TcpIp transport on
					// 0.0.0.0.
					Field<NumericUpDown>(f, "numTcpPort").Value = 7616;
					Field<CheckBox>(f, "chkEnabled").Checked = true;
				}));
				stored = EventSourceDBWorker.GetCommonEventSourceConfigs().Single(c => c.Name == "LLR8000 by editor");
				var tcp = Assert.IsType<TcpIpTransportProtocolConfiguration>(stored.TransportProtocol);
				Assert.Equal("0.0.0.0:7616", tcp.Host + ":" + tcp.Port);

				Run(() => EditAndSave(new frmEditConfigCommon { Config = stored, ExistingSourceConfigs = AllConfigs() }, f =>
				{
					var transport = Field<ComboBox>(f, "cbTransport");
					// The transport list holds key/value pairs, so COM is picked by its key.
					transport.SelectedItem = transport.Items.Cast<KeyValuePair<string, string>>().Single(i => i.Key == "COM");
					var ports = Field<ComboBox>(f, "cbComNumber");
					// On a machine without serial ports the list is empty, so one name is added to
					// have something to select; comPort records the chosen name for the final
					// assert.
					if (ports.Items.Count == 0)
						ports.Items.Add("/dev/ttyS0");
					ports.SelectedIndex = 0;
					comPort = (string)ports.SelectedItem;
					// The baud rate items are compared by value and type, so 9600u must be a uint
					// to match.
					Field<ComboBox>(f, "cbComBaudRate").SelectedItem = 9600u;
				}));
				stored = EventSourceDBWorker.GetCommonEventSourceConfigs().Single(c => c.Name == "LLR8000 by editor");
			}
			finally
			{
				Delete(stored);
			}

			var com = Assert.IsType<Rs232TransportProtocolConfiguration>(stored.TransportProtocol);
			// The port name, baud rate and protocol are checked together; LLR8000 is the protocol
			// the new config defaults to.
			Assert.Equal(comPort + " 9600 LLR8000", com.PortNumber + " " + com.BaudRate + " " + stored.EventSourceProtocol.ProtocolName);
		}

		[Fact]
		public void CommonEditor_WithTheTitleEmptied_DisablesSave_AndEnterStoresNothing()
		{
			// The count is taken first, to show afterwards that the Enter below stored no source.
			var before = EventSourceDBWorker.GetCommonEventSourceConfigs().Count;
			var saveEnabled = new List<bool>();
			Run(() =>
			{
				var editor = new frmEditConfigCommon { Config = new CommonEventSourceConfig(), ExistingSourceConfigs = AllConfigs() };
				editor.Show();
				var title = Field<TextBox>(editor, "tbTitle");
				var save = Field<Button>(editor, "btnSave");
				title.Text = "LLR8000 without a title";
				// Save's enabled state is read once with a title and again after clearing it.
				saveEnabled.Add(save.Enabled);
				title.Text = "";
				saveEnabled.Add(save.Enabled);
				// ProcessDialogKey is protected, so Enter is sent to the form through reflection.
				typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(editor, new object[] { Keys.Enter });
				editor.Dispose();
			});

			Assert.Equal(new[] { true, false }, saveEnabled);
			Assert.Equal(before, EventSourceDBWorker.GetCommonEventSourceConfigs().Count);
		}

		[Fact]
		public void Editors_WithAChannelNumberAboveTheirBox_LoadTheFieldsAfterIt()
		{
			var loaded = new List<string>();
			Run(() =>
			{
				// Channel 150 is above the CML box's range. The assert below expects the box to
				// read 99 while the ping interval and channel type still load after it.
				var cml = new frmEditConfigCmlJupiter { Config = CmlEventSourceConfig.CreateFromDB(5, "Wide", "", false, "CommChannelNum=150;Port=7620;ChannelType=4;PingInterval=60", EventSourceType.CmlEventSourceType) };
				var neman = new frmEditConfigNeman { Config = NemanEventSourceConfig.CreateFromDB(6, "Wide", "", false, "CommChannelNum=150;Port=7621;ServerId=0000042;ReconnectFilterInterval=0", EventSourceType.NemanEventSourceType) };
				var barrier = new frmEditConfigBarrier { Config = BarrierEventSourceConfig.CreateFromDB(7, "Wide", "", false, "CommChannelNum=150;UseCom=0;Host=0.0.0.0;Port=7622", EventSourceType.BarrierEventSourceType) };
				var common = new frmEditConfigCommon { Config = new CommonEventSourceConfig { ChannelNum = 150 } };
				foreach (var editor in new Form[] { cml, neman, barrier, common })
					editor.Show();
				// ChannelType=4 is expected to show as Ethernet.
				loaded.Add(Field<NumericUpDown>(cml, "numCommChannel").Value + " " + Field<NumericUpDown>(cml, "numPingInterval").Value + " " + Field<ComboBox>(cml, "_cmbChannelType").SelectedItem);
				loaded.Add(Field<TextBox>(neman, "tbServerId").Text + " " + Field<NumericUpDown>(neman, "numReconnectFilterInterval").Value);
				// The Barrier config with UseCom=0 selects index 1, and the common editor with no
				// transport set shows TCP.
				loaded.Add(Field<ComboBox>(barrier, "cbInpChannel").SelectedIndex + " " + Field<ComboBox>(common, "cbTransport").Text);
				foreach (var editor in new Form[] { cml, neman, barrier, common })
					editor.Dispose();
			});

			Assert.Equal(new[] { "99 60 Ethernet", "0000042 0", "1 TCP" }, loaded);
		}

		[Fact]
		public void Editors_WhoseDatabaseWriteFails_StayOpen()
		{
			// 99999 is no stored source (deleted meanwhile), so the stand-in refuses the update.
			var editors = new Form[]
			{
				new frmEditConfigCmlJupiter { Config = new CmlEventSourceConfig(EventSourceType.CmlEventSourceType) { EventSourceId = 99999, Name = "Gone" }, ExistingSourceConfigs = new List<BaseEventSourceConfig>() },
				new frmEditConfigNeman { Config = new NemanEventSourceConfig(EventSourceType.NemanEventSourceType) { EventSourceId = 99999, Name = "Gone" }, ExistingSourceConfigs = new List<BaseEventSourceConfig>() },
				new frmEditConfigBarrier { Config = new BarrierEventSourceConfig(EventSourceType.BarrierEventSourceType) { EventSourceId = 99999, Name = "Gone" }, ExistingSourceConfigs = new List<BaseEventSourceConfig>() },
				new frmEditConfigCommon { Config = new CommonEventSourceConfig { EventSourceId = 99999, Name = "Gone" }, ExistingSourceConfigs = new List<BaseEventSourceConfig>() }
			};
			// ExistingSourceConfigs is empty, so no port conflict stops these saves before the
			// database refuses them.
			var open = new List<bool>();
			Run(() =>
			{
				foreach (var editor in editors)
				{
					editor.Show();
					// After a failed save, Close must leave the form visible; Cancel is clicked
					// before Dispose.
					Click(editor, "btnSave_Click");
					editor.Close();
					open.Add(editor.Visible);
					Click(editor, "btnCancel_Click");
					editor.Dispose();
				}
			});

			// All four editor types must behave alike.
			Assert.Equal(new[] { true, true, true, true }, open);
		}

		[Fact]
		public void Editors_WithNothingSelectedInAHiddenOrEmptyList_StillSave()
		{
			// The localized strings ini next to the test binaries. Its text is saved here and
			// written back in finally, because the test changes it.
			var ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AndlocaleIniFile.FILE_NAME);
			var iniText = File.ReadAllText(ini);
			BarrierEventSourceConfig barrier = null;
			CommonEventSourceConfig common = null;
			try
			{
				// A Barrier over TCP whose host is not on this machine and whose rate is not listed.
				Run(() => EditAndSave(new frmEditConfigBarrier { Config = new BarrierEventSourceConfig(EventSourceType.BarrierEventSourceType) { Name = "Barrier far host", UseComPort = 0, Host = "203.0.113.9", Port = 7623, ComBaudRate = 250000 }, ExistingSourceConfigs = AllConfigs() }, f => { }));
				// Single requires that no other Barrier source is stored while this runs.
				barrier = EventSourceDBWorker.GetBarrierEventSourceConfigs().Single();
				// A COM source, with the transport names localized, on a machine without serial ports.
				new IniFile(ini).IniWriteValue("Strings", "WSC_LBL_SOURCE_INPUT_CHANNEL_COM", "Последовательный порт");
				// The configured port is not in the cleared list, yet it must be stored unchanged.
				Run(() => EditAndSave(new frmEditConfigCommon { Config = new CommonEventSourceConfig { Name = "LLR8000 without ports", TransportProtocol = new Rs232TransportProtocolConfiguration { PortNumber = "/dev/ttyUSB7", BaudRate = 9600 } }, ExistingSourceConfigs = AllConfigs() },
					f => Field<ComboBox>(f, "cbComNumber").Items.Clear()));
				common = EventSourceDBWorker.GetCommonEventSourceConfigs().Single(c => c.Name == "LLR8000 without ports");
			}
			finally
			{
				File.WriteAllText(ini, iniText);
				Delete(barrier);
				Delete(common);
			}

			Assert.Equal("0.0.0.0 250000", barrier.Host + " " + barrier.ComBaudRate);
			Assert.Equal("/dev/ttyUSB7", Assert.IsType<Rs232TransportProtocolConfiguration>(common.TransportProtocol).PortNumber);
		}

		[Fact]
		public void MainForm_SelectionChangedBeforeTheFirstLoad_KeepsTheFormLoading()
		{
			// .NET raises CurrentChanged when Load rebinds the grid, before the lists are read.
			Run(() =>
			{
				// The form is never shown, so Load has not run when the handler fires; the test
				// passes as long as nothing throws.
				using (var main = new frmMain())
					Click(main, "eventSourceTableBindingSource_CurrentChanged");
			});
		}

		[Fact]
		public void MainForm_DisablesEnablesAndDeletesASourceAfterItsQuestion()
		{
			var cml = EventSourceType.CmlEventSourceType;
			EventSourceDBWorker.ModifyEventSourceConfig(new CmlEventSourceConfig(cml) { Name = "Toggled", Port = 7617, Enabled = true }, DbOperation.Insert, cml);
			var steps = new List<string>();
			try
			{
				Run(() =>
				{
					using (var main = new frmMain())
					{
						main.Show();
						// Each button acts on the freshly selected row, and the row's state is
						// recorded after the click; a missing row counts as deleted.
						foreach (var button in new[] { "btnDisable_Click", "btnEnable_Click", "btnDelete_Click" })
						{
							Select(main, "Toggled");
							Click(main, button);
							var row = Rows(main).SingleOrDefault(r => r.Title == "Toggled");
							steps.Add(row == null ? "deleted" : row.Enabled ? "enabled" : "disabled");
						}
					}
				});
			}
			finally
			{
				// Removes the source even if a step failed before the delete.
				Delete(EventSourceDBWorker.GetCMLEventSourceConfigs().SingleOrDefault(c => c.Name == "Toggled"));
			}

			Assert.Equal(new[] { "disabled", "enabled", "deleted" }, steps);
			// Every action asks first, and then the CML service fails to restart.
			Assert.Equal(new[]
			{
				"Конфигурация источника событий: Вы уверены, что хотите окончательно отключить источник событий Toggled?",
				"Ошибка: Не удалось остановить и перезапустить службу обработки событий по подсистеме CML events source.",
				"Конфигурация источника событий: Вы уверены, что хотите окончательно включить источник событий Toggled?",
				"Ошибка: Не удалось остановить и перезапустить службу обработки событий по подсистеме CML events source.",
				"Запрос на удаление: Вы уверены, что хотите окончательно удалить источник событий Toggled?",
				"Ошибка: Не удалось остановить и перезапустить службу обработки событий по подсистеме CML events source."
			}, Boxes);
		}

		[Fact]
		public void ConflictingPort_IsRefusedOnSaveAndOnEnable()
		{
			var cml = EventSourceType.CmlEventSourceType;
			var boxes = new List<string>();
			string enabled = null;
			EventSourceDBWorker.ModifyEventSourceConfig(new CmlEventSourceConfig(cml) { Name = "Holder", Port = 7618, Enabled = true }, DbOperation.Insert, cml);
			// Sleeper shares Holder's port but is disabled, so it does not conflict until it is
			// enabled.
			EventSourceDBWorker.ModifyEventSourceConfig(new CmlEventSourceConfig(cml) { Name = "Sleeper", Port = 7618, Enabled = false }, DbOperation.Insert, cml);
			try
			{
				// A new enabled source on 7618 must be refused; finally checks that it was never
				// stored.
				Run(() => EditAndSave(new frmEditConfigCmlJupiter { Config = new CmlEventSourceConfig(cml), ExistingSourceConfigs = AllConfigs() }, f =>
				{
					Field<TextBox>(f, "tbTitle").Text = "Port taken";
					Field<NumericUpDown>(f, "numPort").Value = 7618;
					Field<CheckBox>(f, "chkEnabled").Checked = true;
				}));
				boxes.AddRange(Boxes);
				Run(() =>
				{
					using (var main = new frmMain())
					{
						main.Show();
						Select(main, "Sleeper");
						Click(main, "btnEnable_Click");
						enabled = Rows(main).Single(r => r.Title == "Sleeper").Enabled.ToString();
					}
				});
				boxes.AddRange(Boxes);
			}
			finally
			{
				var left = EventSourceDBWorker.GetCMLEventSourceConfigs().Where(c => c.Port == 7618).ToList();
				left.ForEach(Delete);
				Assert.DoesNotContain(left, c => c.Name == "Port taken");
			}

			// Enabling Sleeper is refused, so the reloaded row stays disabled.
			Assert.Equal("False", enabled);
			var nl = Environment.NewLine;
			Assert.Equal(new[]
			{
				"Внимание: Произошла ошибка при сохранении конфигурации источника событий:" + nl + "Источник событий Port taken (0.0.0.0:7618) использует тот же сетевой порт, что и:" + nl + "Holder (0.0.0.0:7618)" + nl + "Для сохранения конфигурации необходимо изменить сетевые настройки источника событий.",
				"Конфигурация источника событий: Вы уверены, что хотите окончательно включить источник событий Sleeper?",
				"Внимание: Произошла ошибка при сохранении конфигурации источника событий:" + nl + "Источник событий Sleeper (0.0.0.0:7618) использует тот же сетевой порт, что и:" + nl + "Holder (0.0.0.0:7618)" + nl + "Для сохранения конфигурации необходимо изменить сетевые настройки источника событий."
			}, boxes);
		}

		[Fact]
		public void RestartService_WithoutAServiceManager_ShowsTheRestartError()
		{
			Run(() =>
			{
				// With no service manager to reach, each restart shows an error box naming its
				// subsystem.
				var dispatcher = new ServiceDispatcher(new AndromedaLogger());
				dispatcher.ConnectToServices();
				dispatcher.RestartService(EventSourceType.NemanEventSourceType);
				dispatcher.RestartService(EventSourceType.CommonEventSourceType);
			});

			Assert.Equal(new[]
			{
				"Ошибка: Не удалось остановить и перезапустить службу обработки событий по подсистеме Neman events source.",
				"Ошибка: Не удалось остановить и перезапустить службу обработки событий по подсистеме Common events source."
			}, Boxes);
		}

		private static IEnumerable<DSEventSource.EventSourceRow> Rows(frmMain main)
		{
			// Reads the grid's rows from the form's private DataSet.
			return Field<DSEventSource>(main, "m_dsEventSource").EventSource.Rows.Cast<DSEventSource.EventSourceRow>();
		}

		/// <summary>
		/// Selects the grid row of that source, as a click on it does.
		/// </summary>
		private static void Select(frmMain main, string title)
		{
			// An unknown title gives the index -1.
			var index = Rows(main).Select(r => r.Title).ToList().IndexOf(title);
			Field<BindingSource>(main, "eventSourceTableBindingSource").Position = index;
			// The handler is called directly after moving Position, so the form's detail labels
			// follow the new row, as the first main-form test's label check needs.
			Click(main, "eventSourceTableBindingSource_CurrentChanged");
		}
	}
}
