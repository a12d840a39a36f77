using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace HTCWeatherMaster.Tests
{
    public class JobTests : Phone
    {
        // Job 1: the start loads countries, both city lists and the Current list, then shows the
        // United States page with NORTH CAROLINA chosen.
        [Fact]
        public void StartLoadsTheListsAndShowsNorthCarolina()
        {
            File.WriteAllText(@"\Windows\2330fc3c_manila-journal", "");
            MainForm form = Start("27601");
            Assert.False(File.Exists(@"\Windows\2330fc3c_manila-journal"));
            Assert.Equal(new[] { "France", "Japan", "United States" }, Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Equal(3, Get<ComboBox>(form, "cbACountry").Items.Count);
            Assert.Equal(new[] { "Paris", "Tokyo", "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvWorldCities"), 1));
            Assert.Equal(new[] { "Charlotte", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Equal(new[] { "Raleigh" }, Column(Get<ListView>(form, "lvCurrentCities"), 0));
            Assert.Equal(MainForm.PAGE_US, Get<TabControl>(form, "tabControl1").SelectedIndex);
            Assert.Equal("NORTH CAROLINA (NC)", Get<ComboBox>(form, "cbState").Text);
            Assert.Equal(new[] { "Charlotte", "Raleigh" }, Get<ComboBox>(form, "tbCity").Items.Cast<string>());
            Assert.False(Get<ProgressBar>(form, "LoadingBar").Visible);
        }

        [Fact]
        public void StartWithoutDatabaseSaysSo()
        {
            File.Delete(Db);
            Start();
            Assert.Equal(new[] { "The Database file [" + Db + "] was not found!" }, Shown);
        }

        // Job 3: ADD inserts with the built "NAM|" code or the typed zip code, in its sorted place;
        // a code that exists inserts nothing.
        [Fact]
        public void AddUsInsertsTheCityInItsSortedPlace()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Durham";
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Get<ComboBox>(form, "tbCity").Text = "Cary";
            Get<TextBox>(form, "tbZipCode").Text = "27511";
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Cary|NC|United States|27511", "Durham|NC|United States|NAM|US|NC|DURHAM" },
                Rows("SELECT cityName, state, country, accuweatherCode FROM cities WHERE cityName IN ('Durham', 'Cary') ORDER BY cityName"));
            Assert.Equal(new[] { "Cary", "Charlotte", "Durham", "Raleigh", "Richmond" }, Column(Get<ListView>(form, "lvUSCities"), 1));
            Assert.Empty(Shown);
        }

        [Fact]
        public void AddUsWithoutCityIsRefused()
        {
            MainForm form = Start();
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Invalid City Name!" }, Shown);
            Assert.Equal(5, Rows("SELECT * FROM cities").Count);
        }

        // Job 8, after a SET of a city that exists: the country reaches the database and both lists.
        [Fact]
        public void AddCountryAfterSetOfAnExistingCity()
        {
            MainForm form = Start();
            Get<ComboBox>(form, "tbCity").Text = "Raleigh";
            Get<TextBox>(form, "tbZipCode").Text = "27601";
            Call(form, "SetButton_Click", null, EventArgs.Empty);
            Assert.Equal("27601", CityList);
            Get<TabControl>(form, "tabControl1").SelectedIndex = MainForm.PAGE_COUNTRY;
            Get<TextBox>(form, "tbNewCountry").Text = "Germany";
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Assert.Contains("Germany", Rows("SELECT country FROM countries"));
            Assert.Contains("Germany", Get<ListBox>(form, "lbCountry").Items.Cast<string>());
            Assert.Contains("Germany", Get<ComboBox>(form, "cbACountry").Items.Cast<string>());
            Assert.Empty(Shown);
        }

        [Fact]
        public void AddCountryThatExistsIsRefused()
        {
            MainForm form = Start();
            Get<TabControl>(form, "tabControl1").SelectedIndex = MainForm.PAGE_COUNTRY;
            Get<TextBox>(form, "tbNewCountry").Text = "france";
            Call(form, "AddButton_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "The Country you are trying to add already exists in the database." }, Shown);
            Assert.Equal(3, Rows("SELECT country FROM countries").Count);
        }

        // Job 15: name, version, the placeholder picture and the help text from the resources.
        [Fact]
        public void AboutPageShowsItsResources()
        {
            MainForm form = Start();
            Get<TabControl>(form, "tabControl1").SelectedIndex = MainForm.PAGE_ABOUT;
            Assert.NotNull(Get<PictureBox>(form, "pictureBox1").Image);
            TextBox help = Get<TextBox>(form, "HelpBox");
            Assert.True(help.Visible);
            Assert.Contains("Auto-Config", help.Text);
            Assert.Equal("Version 1.3", Get<Label>(form, "label13").Text);
        }

        // Job 13: without the storage card file, -cooked writes the startup entry and exits.
        [Fact]
        public void CookedWithoutCardWritesTheStartupEntryOnce()
        {
            string command = @"\Windows\HTCWeatherMaster.exe -firststart";
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-cooked" } });
            Assert.Equal(command.Length + "#" + command + Environment.NewLine, File.ReadAllText(Link));
            File.WriteAllText(Link, "kept");
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-cooked" } });
            Assert.Equal("kept", File.ReadAllText(Link));
            Assert.Empty(Application.OpenForms);
        }
    }
}
