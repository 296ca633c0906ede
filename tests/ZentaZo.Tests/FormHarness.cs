using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using ZentaZoConfig;

namespace ZentaZo.Tests
{
    /// <summary>
    /// Drives the program's forms under Xvfb: each test body runs on a thread of its own, as the
    /// program runs its forms on one, and the modal dialogs that the forms open are answered in
    /// turn by a timer on that thread, so that no test waits on a dialog.
    /// </summary>
    public sealed class Ui : IDisposable
    {
        private readonly Queue<Action<Form>> m_answers = new Queue<Action<Form>>();
        private readonly HashSet<Form> m_answered = new HashSet<Form>();
        private readonly System.Windows.Forms.Timer m_timer = new System.Windows.Forms.Timer { Interval = 50 };
        private Exception m_error;

        /// <summary>
        /// The dialogs seen, each as its caption and text.
        /// </summary>
        public readonly List<string> Seen = new List<string>();

        public ConfigForm Form { get; private set; }

        private Ui()
        {
            m_timer.Tick += (sender, e) => AnswerDialogs();
            m_timer.Start();
        }

        public static void Run(Action<Ui> body)
        {
            Adapters.Ensure();
            Exception error = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (Ui ui = new Ui())
                    {
                        body(ui);
                        if (ui.m_error != null)
                        {
                            ExceptionDispatchInfo.Capture(ui.m_error).Throw();
                        }
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(20)))
            {
                throw new TimeoutException("The form test did not end.");
            }
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        /// <summary>
        /// Queues the answers to the next dialogs, in the order they open.
        /// </summary>
        public Ui Then(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers)
            {
                m_answers.Enqueue(answer);
            }
            return this;
        }

        public static Action<Form> Press(DialogResult result)
        {
            return dialog => dialog.DialogResult = result;
        }

        /// <summary>
        /// Chooses an available device in the device dialog and, for a virtual one, its type;
        /// then presses OK.
        /// </summary>
        public static Action<Form> Choose(string device, string type = null)
        {
            return dialog =>
            {
                ComboBox devices = Field<ComboBox>(dialog, "m_comboBoxAvailableDevices");
                devices.SelectedItem = devices.Items.Cast<object>().First(item => item.ToString() == device);
                if (type != null)
                {
                    ComboBox types = Field<ComboBox>(dialog, "m_comboBoxDeviceType");
                    types.SelectedItem = type;
                }
                Field<Button>(dialog, "m_buttonOk").PerformClick();
            };
        }

        /// <summary>
        /// Opens the main window as the program does, answering the device dialog with the given
        /// answers.
        /// </summary>
        public ConfigForm Open(params Action<Form>[] deviceDialog)
        {
            Then(deviceDialog);
            Form = new ConfigForm();
            Form.Show();
            Application.DoEvents();
            return Form;
        }

        public T Get<T>(string name)
        {
            return Field<T>(Form, name);
        }

        public ComboBox Combo(string name)
        {
            return Get<ComboBox>(name);
        }

        public object Call(string method, params object[] arguments)
        {
            return Form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(Form, arguments);
        }

        public void Click(string name)
        {
            object control = Get<object>(name);
            if (control is ToolStripItem)
            {
                ((ToolStripItem)control).PerformClick();
            }
            else
            {
                ((Button)control).PerformClick();
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Selects the item of the combo box whose text is given, as a user's pick does.
        /// </summary>
        public void Pick(string combo, string item)
        {
            ComboBox box = Combo(combo);
            box.SelectedItem = box.Items.Cast<object>().First(entry => entry.ToString() == item);
        }

        public static string[] Items(ComboBox box)
        {
            return box.Items.Cast<object>().Select(item => item.ToString()).ToArray();
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private void AnswerDialogs()
        {
            foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!dialog.Visible || !dialog.Modal || !m_answered.Add(dialog))
                {
                    continue;
                }
                // The device dialog is shown again by Change Device.
                dialog.VisibleChanged += (sender, e) => m_answered.Remove(dialog);
                // Mono's MessageBox keeps its text in this field.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                Seen.Add(dialog.Text + "|" + (text == null ? "" : text.GetValue(dialog)));
                if (m_answers.Count == 0)
                {
                    dialog.Close();
                    continue;
                }
                // Answered from the dialog's own loop, so that this timer goes on to answer the
                // dialogs that the answer opens in turn.
                Action<Form> answer = m_answers.Dequeue();
                dialog.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        answer(dialog);
                    }
                    catch (Exception e)
                    {
                        m_error = m_error ?? e;
                        dialog.Close();
                    }
                }));
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
            if (Form != null && !Form.IsDisposed)
            {
                Form.Dispose();
            }
        }
    }
}
