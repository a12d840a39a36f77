using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Data.SQLite;
using Microsoft.Win32;
using HTCWeatherMaster;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HTCWeatherMaster.Tests
{
    /// <summary>
    /// Each test runs in a fresh folder that stands for the phone: the current directory holds the
    /// database made from stubs/phone.sql, and the test sets Weather.CityList itself.
    /// </summary>
    public abstract class Phone : IDisposable
    {
        public const string Db = @"\Windows\2330fc3c_manila";
        public const string Card = @"\Storage Card\HTCWMAC.XML";
        public const string Link = @"\Windows\Startup\WeatherSet.lnk";
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        readonly string home = Environment.CurrentDirectory;
        readonly List<Form> forms = new List<Form>();
        readonly Timer boxes = new Timer { Interval = 50 };

        /// <summary>The texts of the message boxes shown so far; each is answered with Answer.</summary>
        protected readonly List<string> Shown = new List<string>();
        protected DialogResult Answer = DialogResult.Yes;

        protected Phone()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N"))).FullName;
            string sql = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "phone.sql"));
            using (var c = new SQLiteConnection("Data Source=" + Db))
            {
                c.Open();
                using (var cmd = new SQLiteCommand(sql, c))
                    cmd.ExecuteNonQuery();
            }
            CityList = "";
            boxes.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    if (f.GetType().Name == "MessageBoxForm" && f.Visible && f.DialogResult == DialogResult.None)
                    {
                        Shown.Add(Get<string>(f, "msgbox_text"));
                        f.DialogResult = Answer;
                    }
            };
            boxes.Start();
        }

        public void Dispose()
        {
            boxes.Dispose();
            foreach (Form f in forms)
                f.Dispose();
            string dir = Environment.CurrentDirectory;
            Environment.CurrentDirectory = home;
            Directory.Delete(dir, true);
        }

        protected static string CityList
        {
            get { return Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila").GetValue("Weather.CityList").ToString(); }
            set { Registry.CurrentUser.CreateSubKey(@"Software\HTC\Manila").SetValue("Weather.CityList", value); }
        }

        /// <summary>Creates and shows MainForm, then lets the load run as its timer does.</summary>
        protected MainForm Start(string cityList = "")
        {
            CityList = cityList;
            var form = new MainForm();
            forms.Add(form);
            form.Show();
            Application.DoEvents();
            Call(form, "LoadTimer_Tick", null, EventArgs.Empty);
            return form;
        }

        /// <summary>Runs a menu, context-menu or button handler of the form, as its click does.</summary>
        protected static void Click(MainForm form, string handler)
        {
            Call(form, handler, null, EventArgs.Empty);
        }

        /// <summary>Clicks Delete in the lists' context menu.</summary>
        protected static void Delete(MainForm form)
        {
            // Opening the context menu, which a test can't do, makes the Current list's handle.
            IntPtr handle = Get<ListView>(form, "lvCurrentCities").Handle;
            Click(form, "DELButton_Click");
        }

        protected static void Page(MainForm form, int page)
        {
            Get<TabControl>(form, "tabControl1").SelectedIndex = page;
            Application.DoEvents();
        }

        protected static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, Any).GetValue(o);
        }

        protected static object Call(object o, string name, params object[] args)
        {
            Type t = o as Type ?? o.GetType();
            return t.GetMethod(name, Any).Invoke(o is Type ? null : o, args);
        }

        /// <summary>The rows of a query on the phone's database, their columns joined by "|".</summary>
        protected static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var c = new SQLiteConnection("Data Source=" + Db))
            {
                c.Open();
                using (var cmd = new SQLiteCommand(sql, c))
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        rows.Add(string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i => r[i].ToString())));
            }
            return rows;
        }

        protected static List<string> Column(ListView lv, int sub)
        {
            return lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[sub].Text).ToList();
        }

        protected static void Select(ListView lv, int sub, string text)
        {
            lv.SelectedItems.Clear();
            lv.Items.Cast<ListViewItem>().First(i => i.SubItems[sub].Text == text).Selected = true;
            Application.DoEvents();
        }
    }
}
