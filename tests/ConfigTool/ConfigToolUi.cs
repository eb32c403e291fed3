// Test helper for the config tool (QuariRo.Common.WindowsServiceConfig): runs its forms on one UI thread (a display is needed:
// xvfb-run), answers the message boxes they show and records their texts, and reaches the
// forms' private controls and handlers the way the Designer wires them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using QuariRo.Common.DB;
using QuariRo.Common.EventSources;
using Xunit;

// The config tool's tests and the storage tests share the stand-in's EventSource table (the
// Barrier list keeps only its first row), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuariRo.Tests.ConfigTool
{
	internal static class ConfigToolUi
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
		private static readonly Lazy<Thread> thread = new Lazy<Thread>(() =>
		{
			var t = new Thread(Loop) { IsBackground = true, Name = "config tool UI" };
			t.SetApartmentState(ApartmentState.STA);
			t.Start();
			return t;
		});
		private static readonly HashSet<Form> answered = new HashSet<Form>();

		/// <summary>
		/// Title and text of every message box shown, in order ("title: text").
		/// </summary>
		public static readonly List<string> Boxes = new List<string>();

		/// <summary>
		/// The button pressed on Yes/No questions.
		/// </summary>
		public static DialogResult Answer = DialogResult.Yes;

		public static void Run(Action action)
		{
			Boxes.Clear();
			Answer = DialogResult.Yes;
			Exception error = null;
			var done = new ManualResetEventSlim();
			thread.Value.ToString();
			work.Add(() =>
			{
				try { action(); }
				catch (Exception e) { error = e; }
				finally { done.Set(); }
			});
			Assert.True(done.Wait(TimeSpan.FromSeconds(60)), "the config tool's UI thread did not finish");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		private static void Loop()
		{
			// Ticks inside the modal loop of each message box, which blocks the handler that shows it.
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) => AnswerBoxes();
			timer.Start();
			foreach (var action in work.GetConsumingEnumerable())
				action();
		}

		private static void AnswerBoxes()
		{
			foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && !answered.Contains(f)).ToList())
			{
				answered.Add(box);
				Boxes.Add(box.Text + ": " + Field<string>(box, "msgbox_text"));
				box.DialogResult = Field<MessageBoxButtons>(box, "msgbox_buttons") == MessageBoxButtons.YesNo ? Answer : DialogResult.OK;
			}
		}

		public static T Field<T>(object owner, string name)
		{
			for (var type = owner.GetType(); type != null; type = type.BaseType)
			{
				var field = type.GetField(name, Private);
				if (field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		/// <summary>
		/// Calls an event handler as the Designer wires it (sender, EventArgs).
		/// </summary>
		public static void Click(object owner, string handler)
		{
			owner.GetType().GetMethod(handler, Private).Invoke(owner, new object[] { null, EventArgs.Empty });
		}

		/// <summary>
		/// Opens an editor (Load fills it from its Config), lets the test fill it, presses Save.
		/// </summary>
		public static void EditAndSave(Form editor, Action<Form> fill)
		{
			editor.Show();
			fill(editor);
			Click(editor, "btnSave_Click");
			editor.Dispose();
		}

		/// <summary>
		/// Every stored source, as frmMain hands them to the editors.
		/// </summary>
		public static List<BaseEventSourceConfig> AllConfigs()
		{
			return EventSourceDBWorker.GetCMLEventSourceConfigs().Cast<BaseEventSourceConfig>()
				.Concat(EventSourceDBWorker.GetJupiterEventSourceConfigs())
				.Concat(EventSourceDBWorker.GetNemanEventSourceConfigs())
				.Concat(EventSourceDBWorker.GetBarrierEventSourceConfigs())
				.Concat(EventSourceDBWorker.GetCommonEventSourceConfigs())
				.ToList();
		}

		public static void Delete(BaseEventSourceConfig config)
		{
			if (config != null)
				EventSourceDBWorker.ModifyEventSourceConfig(config, DbOperation.Delete, config.EventSourceType);
		}
	}
}
